// Codes of the items of a Rakuma (fril.jp) search page, in page order (newest first): [{cd}].
// The same items as Rakuma_Search.js finds; [] while the list is not rendered.
(() => {
  const itemUrl = /^https:\/\/item\.fril\.jp\/([0-9A-Za-z]+)\/?(?:[?#]|$)/;
  const seen = new Set();
  const items = [];
  for (const link of document.querySelectorAll('a[href]')) {
    const m = itemUrl.exec(link.href);
    if (!m || seen.has(m[1]) || !(link.closest('li') || link).querySelector('.item-box__item-price')) continue;
    seen.add(m[1]);
    items.push({ cd: m[1] });
  }
  return items;
})();
