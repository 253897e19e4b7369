// Codes of the items of a Yahoo! Flea Market (PayPay) search page, in page order (newest first): [{cd}].
// The same items as PayPayFurima_Search.js finds; [] while the list is not rendered.
(() => {
  const itemUrl = /^https:\/\/paypayfleamarket\.yahoo\.co\.jp\/item\/(z[0-9A-Za-z]+)\/?(?:[?#]|$)/;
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
