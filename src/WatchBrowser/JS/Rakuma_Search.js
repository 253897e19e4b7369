// Items of a Rakuma (fril.jp) search page, in page order (newest first): [{cd, title, url, price, image_url}].
// Items are found by their links (https://item.fril.jp/<code>); [] while the list is not rendered.
(() => {
  const itemUrl = /^https:\/\/item\.fril\.jp\/([0-9A-Za-z]+)\/?(?:[?#]|$)/;
  const seen = new Set();
  const items = [];
  for (const link of document.querySelectorAll('a[href]')) {
    const m = itemUrl.exec(link.href);
    if (!m || seen.has(m[1])) continue;
    const cell = link.closest('li') || link;
    const img = cell.querySelector('img');
    const name = cell.querySelector('.item-box__item-name');
    const price = cell.querySelector('.item-box__item-price');
    if (!price) continue;
    seen.add(m[1]);
    items.push({
      cd: m[1],
      title: (name ? name.textContent : img ? img.alt : '').trim(),
      url: 'https://item.fril.jp/' + m[1],
      price: price.textContent.replace(/\D/g, ''),
      image_url: img ? img.src : ''
    });
  }
  return items;
})();
