/*
 * Turns matches found in watched web views into notices, and keeps each watch's schedule and
 * browser data up to date. UpdateCheck reads a page's HTML and tests it for the configured text.
 * On a hit it passes a one-entry list to NoticeMain and stops that watch. NoticeMain picks a toast
 * title, may open entries in hidden sub windows, records ids in the shared _noticeProductHistory
 * under lockObj, sends toasts, adds rows to the watch list page through addTop, and then beeps and
 * flashes if anything was new. SetNextWatchTiming schedules checks, btnRegist_Click saves
 * settings, and timUserDataClear_Tick clears browsing data in rotation.
 */
using Common.API;
using static Common.API.APIDefine;
using Common.Notification;
using Common.Text;
using System.Runtime.InteropServices;
using System.Text.Json;
using WatchBrowser.Model;
using WatchBrowser.UI;

namespace WatchBrowser;

public partial class Form1 : Form
{
	/// <summary>
	/// Only Update_Check tabs act on the result; other tab types return after the script has run.
	/// In ShowText mode a hit is the text being present, and in HideText mode it is the text being
	/// absent. On a hit the watch is switched off and the watch button's highlight is reset, so one
	/// change gives one notice until watching is turned on again.
	/// </summary>
	private async Task UpdateCheck(EnmTabType tabType, AreaInfo areaInfo)
	{
		// ExecuteScriptAsync returns the outerHTML as a JSON-encoded string, so quotes and line
		// breaks in the page appear escaped when Text1 is searched for.
		var pageText = await areaInfo.WebView.ExecuteScriptAsync("document.documentElement.outerHTML");
		if (tabType != EnmTabType.Update_Check)
		{
			return;
		}
		var watchInfo = (WatchInfo_UpdateCheck)areaInfo.WatchInfoObject;
		var noticeList = new List<(string id, string name, string url, string price, string iconUrl)>();
		if (watchInfo.CheckType == WatchInfo_UpdateCheck.EnmUpdateCheckType.ShowText)
		{
			if (pageText.Contains(watchInfo.Text1))
			{
				// Only the url is filled in. An empty id is never treated as already notified, and
				// an empty iconUrl sends the toast without an image.
				noticeList.Add(("", "", areaInfo.WebView.Source.ToString(), "", ""));
				await NoticeMain(tabType, areaInfo, watchInfo, noticeList);
				watchInfo.IsWatch = false;
				var btnWatch = (Button)areaInfo.WebView.Controls["pnlButtonList"].Controls["btnWatch"];
				btnWatch.BackColor = SystemColors.Control;
				btnWatch.UseVisualStyleBackColor = true;
			}
		}
		else if (watchInfo.CheckType == WatchInfo_UpdateCheck.EnmUpdateCheckType.HideText)
		{
			if (pageText.Contains(watchInfo.Text1) == false)
			{
				noticeList.Add(("", "", areaInfo.WebView.Source.ToString(), "", ""));
				await NoticeMain(tabType, areaInfo, watchInfo, noticeList);
				watchInfo.IsWatch = false;

				var btnWatch = (Button)areaInfo.WebView.Controls["pnlButtonList"].Controls["btnWatch"];
				btnWatch.BackColor = SystemColors.Control;
				btnWatch.UseVisualStyleBackColor = true;
			}
		}
		else
		{
			throw new Exception("error");
		}
	}

	/// <summary>
	/// dynamicWatchInfo is bound at run time, so members read below, such as IsPriceCheck, PriceMin
	/// and CheckType, must exist on the passed object or the call fails only when run. An unknown
	/// tab type throws before any notice is made.
	/// </summary>
	private async Task NoticeMain(EnmTabType tabType, AreaInfo areaInfo, dynamic dynamicWatchInfo, List<(string id, string name, string url, string price, string iconUrl)> noticeList)
	{
		var noticeFlag = false;
		var toastTitle = "";

		switch (tabType)
		{
			case EnmTabType.Mercari_Search:
			case EnmTabType.Mercari_Follow:
				// Page headings come back JSON-encoded, so they are deserialized into plain
				// strings. One tab type reads the third h1 instead of the first.
				toastTitle = JsonSerializer.Deserialize<string>(await areaInfo.WebView.ExecuteScriptAsync("document.querySelector('h1').textContent"));
				break;
			case EnmTabType.PayPayFurima_Search:
				toastTitle = JsonSerializer.Deserialize<string>(await areaInfo.WebView.ExecuteScriptAsync("document.querySelector('h1').textContent"));
				break;
			case EnmTabType.Rakuma_Search:
				toastTitle = JsonSerializer.Deserialize<string>(await areaInfo.WebView.ExecuteScriptAsync("document.querySelectorAll('h1')[2].innerText"));
				break;
			case EnmTabType.Update_Check:
				toastTitle = "サイト更新あり";
				break;
			default:
				throw new Exception();
		}

		// Sub windows that are not visible are treated as free. If none are free, this whole step
		// is skipped.
		if (_setting.Notice.SubWindow)
		{
			var subWindows = new List<int>();
			for (int cnt = 0; cnt < _subWindow.Length; cnt++)
			{
				if (_subWindow[cnt].Visible == false)
				{
					subWindows.Add(cnt);
				}
			}
			if (subWindows.Count != 0)
			{
				lock (lockObj)
				{
					var lastUrls = new List<string>();
					// lastUrls follows noticeList in reverse order. For product tabs it leaves out
					// ids already in the history; the history is updated only in the loop below,
					// so this batch's own ids are not in it yet.
					foreach (var info in Enumerable.Reverse(noticeList).ToList())
					{
						switch (tabType)
						{
							case EnmTabType.Mercari_Search:
							case EnmTabType.Mercari_Follow:
							case EnmTabType.PayPayFurima_Search:
							case EnmTabType.Rakuma_Search:
								//通知済み商品であればスキップする
								if (_noticeProductHistory.Contains(info.id) == false)
								{
									lastUrls.Add(info.url);
								}
								break;
							case EnmTabType.Update_Check:
								//更新チェックは、一つ一つのサイトに改めて2回目の通知を行うので、
								//商品IDなどをチェックする必要はなく、全て表示して問題なし。
								lastUrls.Add(info.url);
								break;
						}
					}
					// With more urls than free windows, the last urls are used: 5 urls and 2 free
					// windows open lastUrls[3] and lastUrls[4]. With 2 urls and 3 free windows,
					// only the first two free windows get a url.
					if (lastUrls.Count > subWindows.Count)
					{
						for (int cnt = 0; cnt < subWindows.Count; cnt++)
						{
							//最新の通知分から購入画面などを開いたりする
							_subWindow[subWindows[cnt]].OpenUrl(lastUrls[lastUrls.Count - subWindows.Count + cnt]);
						}
					}
					else
					{
						for (int cnt = 0; cnt < lastUrls.Count; cnt++)
						{
							//最新の通知のみを開いたりする
							_subWindow[subWindows[cnt]].OpenUrl(lastUrls[cnt]);
						}
					}
				}
			}
		}

		// The duplicate check and the insert run together under lockObj, so two concurrent calls
		// cannot both treat the same id as new.
		foreach (var info in Enumerable.Reverse(noticeList).ToList())
		{
			//商品名がある場合、既に通知したかどうか確認、
			//通知した場合は処理スキップ（全商品の上限数のまで）、
			//通知していない場合は履歴に格納しておく（全商品の上限数のまで）。
			lock (lockObj)
			{
				if (info.id != "" && _noticeProductHistory.Contains(info.id))
				{
					continue;
				}
				_noticeProductHistory.Add(info.id);
				// Once the list reaches 100 entries the oldest is dropped, so after each insert it
				// holds at most 99 ids. An id that has aged out is notified again.
				if (_noticeProductHistory.Count >= 100)
				{
					_noticeProductHistory.RemoveAt(0);
				}
			}

			// Set only for entries that passed the duplicate check; it gates the sound and the
			// flash at the end.
			noticeFlag = true;

			//メルカリ
			//文字列の先頭・末尾が改行、商品画像が多い場合、商品名が「YEEZY BOOST 350 の画像1」などとなり、それを除外する用の処理を入れる
			var productName = "";
			switch (tabType)
			{
				case EnmTabType.Mercari_Search:
				case EnmTabType.Mercari_Follow:
					// Update_Check leaves productName empty.
					productName = info.name.Replace("\n", "").RemoveRight("の画像");
					break;
				case EnmTabType.PayPayFurima_Search:
					productName = info.name;
					break;
				case EnmTabType.Rakuma_Search:
					productName = info.name;
					break;
				case EnmTabType.Update_Check:
					break;
				default:
					break;
			}

			if (_setting.Notice.WindowsToast)
			{
				if (info.iconUrl == "")
				{
					ToastNotification.Send_Url(toastTitle, productName, info.url);
				}
				else
				{
					var res = await _httpClientImage.GetAsync(info.iconUrl);

					if (res.StatusCode != System.Net.HttpStatusCode.OK)
					{
						// 画像が取れない場合は画像なしで通知し、残りの商品・一覧・音・フラッシュを続ける
						ToastNotification.Send_Url(toastTitle, productName, info.url);
					}
					else
					{
						// The image is saved under _noticeImagePath, named from the icon url with
						// any query cut off at "?". A later icon with the same file name
						// overwrites it.
						var imageFilePath = Path.Combine(_noticeImagePath, Path.GetFileName(info.iconUrl).RemoveRight("?"));
						using var sr = await res.Content.ReadAsStreamAsync();
						using var sw = File.Create(imageFilePath);
						sr.CopyTo(sw);

						ToastNotification.Send_Url_Image(toastTitle, productName, info.url, imageFilePath);
					}
				}
			}

			var conditions = "";
			var searchTitle = "";
			var funcName = "";
			switch (tabType)
			{
				case EnmTabType.Mercari_Search:
					funcName = TabTypeName.MercariSearch;
					// The returned heading is still JSON-encoded, so the surrounding quotes are
					// stripped with Replace and the search-results suffix is removed, leaving only
					// the search term.
					searchTitle = await areaInfo.WebView.ExecuteScriptAsync("document.getElementsByTagName(\"h1\")[0].textContent;");
					searchTitle = searchTitle.Replace("\"", "");
					searchTitle = searchTitle.Replace(" の検索結果", "");
					break;
				case EnmTabType.Mercari_Follow:
					funcName = TabTypeName.MercariFollow;
					searchTitle = await areaInfo.WebView.ExecuteScriptAsync("document.getElementsByTagName(\"h1\")[1].textContent;");
					searchTitle = searchTitle.Replace("\"", "");
					break;
				case EnmTabType.PayPayFurima_Search:
					funcName = TabTypeName.PayPayFurimaSearch;
					searchTitle = await areaInfo.WebView.ExecuteScriptAsync("document.getElementsByTagName(\"h1\")[0].textContent;");
					searchTitle = searchTitle.Replace("\"", "");
					searchTitle = searchTitle.Replace(" の検索結果", "");
					break;
				case EnmTabType.Rakuma_Search:
					funcName = TabTypeName.RakumaSearch;
					searchTitle = await areaInfo.WebView.ExecuteScriptAsync("document.getElementsByTagName(\"h1\")[0].textContent;");
					searchTitle = searchTitle.Replace("\"", "");
					searchTitle = searchTitle.Replace(" の検索結果", "");
					break;
				case EnmTabType.Update_Check:
					funcName = TabTypeName.UpdateCheck;
					break;
				default:
					break;
			}
			switch (tabType)
			{
				case EnmTabType.Rakuma_Search:
				case EnmTabType.Mercari_Search:
				case EnmTabType.Mercari_Follow:
				case EnmTabType.PayPayFurima_Search:
					// Conditions are joined with "<br>" only between items, so a price check plus
					// an exclude check gives price<br>exclude.
					if ((bool)dynamicWatchInfo.IsPriceCheck)
					{
						conditions += $"金額：{dynamicWatchInfo.PriceMin}～{dynamicWatchInfo.PriceMax}";
					}
					if ((bool)dynamicWatchInfo.IsTitleIncludeCheck)
					{
						conditions += conditions == "" ? "" : "<br>";
						conditions += $"一致文字：{dynamicWatchInfo.TitleIncludeText}";
					}
					if ((bool)dynamicWatchInfo.IsTitleExcluciveCheck)
					{
						conditions += conditions == "" ? "" : "<br>";
						conditions += $"除外文字：{dynamicWatchInfo.TitleExcluciveText}";
					}
					// Every argument is JSON-serialized so that it becomes a valid JavaScript
					// string literal. The price goes through int.Parse and the N0 format, so
					// "12345" becomes "12,345円" using the current culture's separator; a price
					// that is not an integer makes int.Parse throw.
					await webWatchList.ExecuteScriptAsync($"addTop({JsonSerializer.Serialize(funcName)}, {JsonSerializer.Serialize(searchTitle)}, {JsonSerializer.Serialize(conditions)}, {JsonSerializer.Serialize(productName)}, {JsonSerializer.Serialize($"{int.Parse(info.price):N0}円")}, {JsonSerializer.Serialize(info.iconUrl)}, {JsonSerializer.Serialize(info.url)});");
					break;
				case EnmTabType.Update_Check:
					//チェックタイプ
					var checkType = "";
					switch ((WatchInfo_UpdateCheck.EnmUpdateCheckType)dynamicWatchInfo.CheckType)
					{
						case WatchInfo_UpdateCheck.EnmUpdateCheckType.ShowText:
							checkType = WatchInfo_UpdateCheck.CHECK_TYPE_SHOWTEXT;
							break;
						case WatchInfo_UpdateCheck.EnmUpdateCheckType.HideText:
							checkType = WatchInfo_UpdateCheck.CHECK_TYPE_HIDETEXT;
							break;
						default:
							break;
					}
					// Update-check rows put the check type label and Text1 where product rows put
					// the search title and conditions, and pass empty strings for name, price and
					// icon.
					await webWatchList.ExecuteScriptAsync($"addTop({JsonSerializer.Serialize(funcName)}, {JsonSerializer.Serialize(checkType)}, {JsonSerializer.Serialize((string)dynamicWatchInfo.Text1)}, \"\", \"\", \"\", {JsonSerializer.Serialize(info.url)});");
					break;
			}
		}

		//音
		if (_setting.Notice.Sound & noticeFlag)
		{
			// Beeps once per NoticeMain call, however many entries were new.
			System.Media.SystemSounds.Beep.Play();
		}

		//画面フラッシュ
		//※バックグラウンド時点滅の指定は行わない方がよい
		if (noticeFlag)
		{
			// FlashWindowEx needs cbSize set to the struct's marshalled size. uCount 5 flashes
			// five times, and dwTimeout 0 uses the default flash rate.
			var fwInfo = new User32.FLASHWINFO();
			fwInfo.cbSize = Convert.ToUInt32(Marshal.SizeOf(fwInfo));
			fwInfo.hwnd = this.Handle;
			fwInfo.dwFlags = User32.FLASHW_ALL;
			fwInfo.uCount = 5;
			fwInfo.dwTimeout = 0;
			User32.FlashWindowEx(ref fwInfo);
		}
	}

	//次回の監視タイミングを決定する
	private void SetNextWatchTiming(AreaInfo areaInfo)
	{
		// Only running watches are rescheduled; a stopped watch keeps its old NextWatchTiming. A
		// timing kind not handled by the switch leaves the time unchanged, and Random.Next(5) then
		// adds 0 to 4 whole seconds.
		if (areaInfo.WatchInfoObject.IsWatch)
		{
			var watchTiming = areaInfo.WatchInfoObject;

			switch (watchTiming.WatchTimingKind)
			{
				case EnmWatchTimingKind.Second:
					areaInfo.WatchInfoObject.NextWatchTiming = DateTime.Now.AddSeconds(watchTiming.WatchTimingVal);
					break;
				case EnmWatchTimingKind.Minute:
					areaInfo.WatchInfoObject.NextWatchTiming = DateTime.Now.AddMinutes(watchTiming.WatchTimingVal);
					break;
				case EnmWatchTimingKind.Hour:
					areaInfo.WatchInfoObject.NextWatchTiming = DateTime.Now.AddHours(watchTiming.WatchTimingVal);
					break;
				case EnmWatchTimingKind.Day:
					areaInfo.WatchInfoObject.NextWatchTiming = DateTime.Now.AddDays(watchTiming.WatchTimingVal);
					break;
			}
			//メルカリアクセス集中を防ぐため、0～5秒以内でばらつかせる
			areaInfo.WatchInfoObject.NextWatchTiming = areaInfo.WatchInfoObject.NextWatchTiming.AddSeconds(new Random().Next(5));
		}
	}

	/// <summary>
	/// Validation runs before anything is stored, so an out-of-range maximum leaves every setting
	/// unchanged. The whole settings object is rewritten to the JSON file, and listMax is pushed
	/// into the watch list page's script.
	/// </summary>
	private async void btnRegist_Click(object sender, EventArgs e)
	{
		//サブウィンドウ通知の変更チェック用
		var oldNoticeSubWindowChecked = _setting.Notice.SubWindow;
		//W入力チェック
		if (txtWatchListMax.Text == "" ||
			txtWatchListMax.Number < 10 ||
			txtWatchListMax.Number > 999)
		{
			MessageBox.Show("監視一覧リストの最大数は、10～999の範囲内で入力してください。");
			return;
		}

		//登録
		_setting.Notice.WindowsToast = chkNoticeWindowsToast.Checked;
		_setting.Notice.Sound = chkNoticeSound.Checked;
		_setting.Notice.SubWindow = chkNoticeSubWindow.Checked;
		_setting.WatchList.ListMax = int.Parse(txtWatchListMax.Text);
		_setting.License.Mail = txtLicenseMail.Text;
		var jsonStr = JsonSerializer.Serialize(_setting);
		File.WriteAllText(Form1.SETTING_DATA_JSON_FILENAME, jsonStr);
		//JS側以外も60件保持している可能性があるので、メニュー側のJS側でも登録しておく
		await webWatchList.ExecuteScriptAsync($"listMax = {_setting.WatchList.ListMax}");
		MessageBox.Show("変更内容を登録しました。");

		//サブウィンドウ通知が True → False → True の順に変更された場合、
		//タブ移動等によってサブウィンドウ通知に通知を出せなくなる場合があるので、
		//その場合は強制的にブラウザを開くようにする
		//メモ：SubWindowController側では初期化済みチェックがあるのでそっちには追加しない。
		if (oldNoticeSubWindowChecked == false && _setting.Notice.SubWindow)
		{
			// Only the first sub window is reopened, and only when sub window notices go from off
			// to on.
			_subWindow[0].OpenInitial();
		}
	}

	private void splitContainer1_Panel2_Paint(object sender, PaintEventArgs e)
	{

	}

	#region タイマー

	#region ユーザデータクリア

	/// <summary>
	/// Each tick clears one web view's browsing data, treating all areas of all tabs as one flat
	/// sequence indexed by _userDataClearCount. For example, with tabs of 2 and 3 areas, a count of
	/// 3 skips tab 0 (index becomes 1) and clears area 1 of tab 1.
	/// </summary>
	private async void timUserDataClear_Tick(object sender, EventArgs e)
	{
		if (_tabData.TabInfos.Count == 0)
		{
			return;
		}

		var index = _userDataClearCount;

		for (int tabCnt = 0; tabCnt < _tabData.TabInfos.Count; tabCnt++)
		{
			if (index < _tabData.TabInfos[tabCnt].AreaInfos.Count)
			{
				try
				{
					// Exceptions, such as those before CoreWebView2 is ready, are swallowed so
					// that the rotation still advances.
					await _tabData.TabInfos[tabCnt].AreaInfos[index].WebView.CoreWebView2.Profile.ClearBrowsingDataAsync();
				}
				catch
				{
					//初期化前などは、プロファイルが初期化できないため、例外になる。
					//そのため、処理をスキップする。
				}
				break;
			}
			else
			{
				//0,1,2,3,4,5と繰り返す時に、
				//ますは2番目のタブのデータ初期化を行う場合などに、
				//0+2==2であれば、0番目のタブのデータ初期化後のため、
				//2回目の対象は、2-0番目のデータを初期化する。
				//次にIndexが5の時、
				//2番目のタブのデータ初期化後で、
				//5-2番目で、3番目が対象となる。
				index -= _tabData.TabInfos[tabCnt].AreaInfos.Count;
			}
		}

		_userDataClearCount++;
		var cnt = 0;
		foreach (var tabInfo in _tabData.TabInfos)
		{
			cnt += tabInfo.AreaInfos.Count;
		}

		// The counter wraps at the total area count, for example from 4 to 0 with 5 areas. If
		// areas were removed and the count ran past the end, nothing was cleared this tick and the
		// counter resets here.
		if (_userDataClearCount >= cnt)
		{
			_userDataClearCount = 0;
		}
	}

	#endregion

	#endregion

	/// <summary>
	/// Disposes the designer's components container before the base form is disposed.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}
}
