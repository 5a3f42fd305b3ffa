// chksm: the code's checksum (General.Checksum) of the named fields' values joined (form attribute data-chksm), as
// General.ValidChecksum reads it: each character's code one after another as a decimal number, divided by 15 and
// written as .NET's "R" writes it (15 digits when they read back, else 17), dots removed, the first ten characters.
function chksm(text) {
  var digits = '';
  for (var i = 0; i < text.length; i++) { digits += text.charCodeAt(i); }
  var n = Number(digits) / 15, r = n.toPrecision(15);
  if (Number(r) !== n) { r = n.toPrecision(17); }
  r = digits && isFinite(n) ? r.replace(/(\.\d*?)0+(?=e|$)/, '$1').toUpperCase() : digits;
  return r.replace('.', '').substring(0, 10);
}
var chksmForms = document.querySelectorAll('form[data-chksm]');
for (var i = 0; i < chksmForms.length; i++) {
  chksmForms[i].addEventListener('submit', function () {
    var names = this.getAttribute('data-chksm').split(' '), text = '';
    for (var j = 0; j < names.length; j++) { text += this.elements[names[j]].value; }
    this.elements['chksm'].value = chksm(text);
  });
}
