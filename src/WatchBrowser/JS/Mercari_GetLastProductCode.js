// Codes of the items of a Mercari search or seller page, in page order (newest first): [{cd}].
// The same items as Mercari_Search.js finds; [] while the list is not rendered.
(() => {
  const itemUrl = /^https:\/\/jp\.mercari\.com\/item\/(m[0-9A-Za-z]+)\/?(?:[?#]|$)/;
  const seen = new Set();
  const items = [];
  for (const link of document.querySelectorAll('a[href]')) {
    const m = itemUrl.exec(link.href);
    if (!m || seen.has(m[1]) || !(link.closest('li') || link).querySelector('.price')) continue;
    seen.add(m[1]);
    items.push({ cd: m[1] });
  }
  return items;
})();
