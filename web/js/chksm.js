// chksm: the Adler-32 of the named fields' values joined (form attribute data-chksm), as General.ValidChecksum reads it.
function adler32(text) {
  var bytes = unescape(encodeURIComponent(text)), a = 1, b = 0;
  for (var i = 0; i < bytes.length; i++) { a = (a + bytes.charCodeAt(i)) % 65521; b = (b + a) % 65521; }
  return (b * 65536 + a).toString();
}
var chksmForms = document.querySelectorAll('form[data-chksm]');
for (var i = 0; i < chksmForms.length; i++) {
  chksmForms[i].addEventListener('submit', function () {
    var names = this.getAttribute('data-chksm').split(' '), text = '';
    for (var j = 0; j < names.length; j++) { text += this.elements[names[j]].value; }
    this.elements['chksm'].value = adler32(text);
  });
}
