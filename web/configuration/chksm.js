// Sets the form's chksm field to the code's checksum (../js/chksm.js, loaded before this) of the fields that
// the clicked button's data-chksm names, joined in that order, as the handlers check it.
document.addEventListener('click', function (e) {
  var b = e.target.closest('[data-chksm]');
  if (!b) return;
  var f = b.form, text = b.getAttribute('data-chksm').split(' ').map(function (n) {
    var el = f.elements[n];
    return !el ? '' : (el.type === 'checkbox' ? (el.checked ? 'on' : '') : el.value);
  }).join('');
  f.elements['chksm'].value = chksm(text);
});
