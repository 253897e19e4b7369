/*
 * Checks a marketplace search or follow page shown in a tab's WebView for newly listed items and
 * passes those that match the tab's filters to NoticeMain. The tab type decides which URL check to
 * run, which watch-settings class the tab's object is cast to, and which bundled script reads the
 * page. The script is rerun until it returns a non-empty JSON array of item objects with string
 * values under cd, title, url, price and image_url. The first successful read only records the
 * item codes. Later reads treat items above the first already-known code as new, then replace the
 * stored codes with the current list.
 */
using Common;
using Microsoft.Toolkit.Uwp.Notifications;
using System.Net.Http.Json;
using System.Text.Json;
using WatchBrowser.Model;

namespace WatchBrowser
{
  public partial class Form1 : Form
  {
    async Task WatchCheckSearch(EnmTabType tabType, AreaInfo areaInfo)
    {
      var url = areaInfo.WebView.Source.ToString();

      // Declared dynamic so the shared code below can read LastItemCode, the filter flags and the
      // texts from whichever settings class was cast; the members are resolved at run time.
      dynamic watchInfo;
      string jsFile;

      if (tabType == EnmTabType.Mercari_Search)
      {
        if (!WatchInfo_MercariSearch.UrlIsValidCheck(url))
          return;

        watchInfo = (WatchInfo_MercariSearch)areaInfo.WatchInfoObject;
        jsFile = "Mercari_Search.js";
      }
      else if (tabType == EnmTabType.Mercari_Follow)
      {
        if (!WatchInfo_MercariFollow.UrlIsValidCheck(url))
          return;

        watchInfo = (WatchInfo_MercariFollow)areaInfo.WatchInfoObject;
        // Follow tabs reuse the Mercari search script.
        jsFile = "Mercari_Search.js";
      }
      else if (tabType == EnmTabType.PayPayFurima_Search)
      {
        if (!WatchInfo_PayPayFurimaSearch.UrlIsValidCheck(url))
          return;

        watchInfo = (WatchInfo_PayPayFurimaSearch)areaInfo.WatchInfoObject;
        jsFile = "PayPayFurima_Search.js";
      }
      else if (tabType == EnmTabType.Rakuma_Search)
      {
        if (!WatchInfo_RakumaSearch.UrlIsValidCheck(url))
          return;

        watchInfo = (WatchInfo_RakumaSearch)areaInfo.WatchInfoObject;
        jsFile = "Rakuma_Search.js";
      }
      else
        throw new Exception("");

      await Task.Delay(500);

      var js = Common.FileSystem.ResourceManager.GetText("JS", jsFile);

      var jsonString = "";

      // The loop makes up to 20 tries, and each wait is 5 ms shorter than the one before: the
      // first try waits JS_RETRY_WAIT_MAX and the 20th waits JS_RETRY_WAIT_MAX - 95.
      for (var i = 0; i < 20; i++)
      {
        if (this._closeFlag)
          return; //終了

        try
        {
          // ExecuteScriptAsync returns the script's result serialized as JSON, so a null or
          // undefined result arrives as the text "null".
          jsonString = await areaInfo.WebView.ExecuteScriptAsync(js);
        }
        catch (Exception)
        {
          break;  //jsの実行中にページ遷移等が発生した場合エラー発生
        }

        // An empty array also leads to another try; if it is still "[]" after the last try, the
        // check below ends the method.
        if (jsonString != null && jsonString != "" && jsonString != "null" && jsonString != "[]")
          break;

        await Task.Delay(JS_RETRY_WAIT_MAX - (i * 5));   //遅延調整版
      }

      if (jsonString == null || jsonString == "" || jsonString == "null")
        return; //何かデータ取れない

      if (jsonString == "[]")
        return; //アイテム無し時は何もしない

      // Each item is indexed by key further down, so an item without cd, title, url, price or
      // image_url throws KeyNotFoundException there.
      var itemList = JsonSerializer.Deserialize<List<Dictionary<string, string>>>(jsonString);
      if (itemList!.Count == 0)
        return;


      // On the first read the current codes become the baseline and no notice is sent.
      if (watchInfo.LastItemCode == null || watchInfo.LastItemCode == "")
      {
        //初回用
        watchInfo.LastItemCode = itemList[0]["cd"];
        watchInfo.LastItemCodeSpare = new List<string>();
        for (var i = 0; i < itemList.Count; i++)
          watchInfo.LastItemCodeSpare.Add(itemList[i]["cd"]);

        return;
      }

      //先頭のアイテムがキャッシュにある場合は新着無し
      if (watchInfo.LastItemCode == itemList[0]["cd"] || watchInfo.LastItemCodeSpare.Contains(itemList[0]["cd"]))
        return;

      // With IsNewCheck off the method returns before the stored codes are updated.
      if (!watchInfo.IsNewCheck)
        return;

      var noticeList = new List<(string cd, string title, string url, string price, string imageUrl)>();
      for (var i = 0; i < itemList.Count; i++)
      {
        var flg = false;

        // Example: with stored codes {A, B, C} and a list [E, D, A, B], only E and D are examined.
        if (watchInfo.LastItemCode == itemList[i]["cd"] || watchInfo.LastItemCodeSpare.Contains(itemList[i]["cd"]))
          break;  //キャッシュにあった場合はすぐ抜ける

        if (!watchInfo.IsPriceCheck && !watchInfo.IsTitleIncludeCheck && !watchInfo.IsTitleExcluciveCheck)
        {
          //条件指定無しの場合は全て通知
          flg = true;
          noticeList.Add((itemList[i]["cd"], itemList[i]["title"], itemList[i]["url"], itemList[i]["price"], itemList[i]["image_url"]));
        }
        else
        {
          //フラグ初期化
          var flgByPrice = false;
          var flgByInclude = false;

          //値段チェック
          if (watchInfo.IsPriceCheck)
          {
            var price = int.Parse(itemList[i]["price"]);
            // Both bounds are inclusive, so with PriceMin 1000 and PriceMax 3000 a price of 3000
            // passes.
            if (watchInfo.PriceMin <= price && price <= watchInfo.PriceMax)
              flgByPrice = true;
          }

          //商品名含むチェック
          if (watchInfo.IsTitleIncludeCheck)
          {
            // The include text is split on commas, and a single keyword found as a substring is
            // enough; with "bag,shoe", the title "red bag" matches.
            if (Array.Exists((string[])watchInfo.TitleIncludeText.Split(','), text => itemList[i]["title"].Contains(text)))
              flgByInclude = true;
          }

          // When both price and include checks are on, both must pass. When only the exclude check
          // is on, the final else starts from true.
          if (watchInfo.IsPriceCheck && watchInfo.IsTitleIncludeCheck)
            flg = flgByPrice && flgByInclude;
          else if (watchInfo.IsPriceCheck)
            flg = flgByPrice;
          else if (watchInfo.IsTitleIncludeCheck)
            flg = flgByInclude;
          else
            flg = true;

          //商品名除外チェック
          if (watchInfo.IsTitleExcluciveCheck)
          {
            // A matching exclusion keyword overrides any earlier pass.
            if (Array.Exists((string[])watchInfo.TitleExcluciveText.Split(','), text => itemList[i]["title"].Contains(text)))
              flg = false;
          }

          if (flg)
            noticeList.Add((itemList[i]["cd"], itemList[i]["title"], itemList[i]["url"], itemList[i]["price"], itemList[i]["image_url"]));
        }
      }

      //末尾のキャッシュ位置を書き換え
      watchInfo.LastItemCode = itemList[0]["cd"];

      //キャッシュ開始位置が一致(何も更新しない対策)
      watchInfo.LastItemCodeSpare = new List<string>();
      // The whole current list replaces the stored codes, so older codes not on this page are
      // dropped.
      for (var i = 0; i < itemList.Count; i++)
        watchInfo.LastItemCodeSpare.Add(itemList[i]["cd"]);

      //通知
      if (noticeList.Count > 0)
        await this.NoticeMain(tabType, areaInfo, watchInfo, noticeList);
    }
  }
}
