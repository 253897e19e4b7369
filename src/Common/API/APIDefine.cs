/*
 * Declares the user32 FlashWindowEx entry point, plus the FLASHWINFO structure and flag values it
 * takes, so managed code can make a window's caption or taskbar button flash. A caller fills in a
 * FLASHWINFO with its size, window handle, flags, count and interval, and passes it by reference.
 */
using System;
using System.Runtime.InteropServices;

namespace Common.API
{
    internal class APIDefine
    {
        public class User32
        {
            #region FlashWindowEx

            // 書式：FLASHWINFO
            // 説  明：FlashWindowExの点滅情報
            // 　　cbSize：構造体のサイズ（バイト）
            // 　　hwnd：点滅するウィンドウのハンドル
            // 　　dwFlags：点滅開始・停止時のフラグ
            // 　　uCount：ウィンドウの点滅回数
            // 　　dwTimeout：ウィンドウの点滅間隔（ミリ秒）
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
            public struct FLASHWINFO
            {
                /// <summary>
                /// Set this to the marshalled size of the struct, such as
                /// Marshal.SizeOf(typeof(FLASHWINFO)), before the call. Sequential layout keeps the
                /// field order matching the native structure.
                /// </summary>
                public uint cbSize;
                public IntPtr hwnd;
                /// <summary>
                /// Takes the FLASHW_ constants below, combined with bitwise OR. For example,
                /// FLASHW_ALL | FLASHW_TIMER = 3 | 4 = 7 flashes both caption and tray until
                /// FLASHW_STOP is sent.
                /// </summary>
                public uint dwFlags;
                public uint uCount;
                public uint dwTimeout;
            }

            // 続けて点滅を行わない、希望の状態にするのに使用する
            public const UInt32 FLASHW_STOP = 0;
            // ウィンドウのキャプションを点滅
            public const UInt32 FLASHW_CAPTION = 1;
            // タスクバーアイコンを点滅
            public const UInt32 FLASHW_TRAY = 2;
            // FLASHW_CAPTION | FLASHW_TRAY
            public const UInt32 FLASHW_ALL = 3;
            // FLASHW_STOPが呼ばれるかウィンドウがフォアグラウンドになるまで、ウィンドウを点滅させる
            public const UInt32 FLASHW_TIMER = 4;
            // ウィンドウがフォアグラウンドになるまでウィンドウを点滅させる
            public const UInt32 FLASHW_TIMERNOFG = 12;

            /// <summary>
            /// 指定されたウィンドウをアクティブにしなくても、当該ウィンドウが動いていることをユーザーに知らせる(強制点滅)
            /// </summary>
            /// <param name="pwfi">FLASHWINFO 点滅に関する情報</param>
            /// <returns>この関数呼び出しの前にウィンドウが点滅していた場合は 0 以外の値。それ以外の場合は 0</returns>
            [DllImport("user32.dll")]
            public static extern int FlashWindowEx(ref FLASHWINFO pwfi);
            #endregion
        }
    }
}
