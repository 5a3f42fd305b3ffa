// Sets the form's chksm field to the Adler-32 (decimal) of the UTF-8 of the fields that the
// clicked button's data-chksm names, joined in that order, as the handlers check it.
document.addEventListener('click', function (e) {
  var b = e.target.closest('[data-chksm]');
  if (!b) return;
  var f = b.form, text = b.getAttribute('data-chksm').split(' ').map(function (n) {
    var el = f.elements[n];
    return !el ? '' : (el.type === 'checkbox' ? (el.checked ? 'on' : '') : el.value);
  }).join('');
  var bytes = new TextEncoder().encode(text), a = 1, s = 0;
  for (var i = 0; i < bytes.length; i++) { a = (a + bytes[i]) % 65521; s = (s + a) % 65521; }
  f.elements['chksm'].value = String(s * 65536 + a);
});
