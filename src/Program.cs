using System;
using System.Windows.Forms;

namespace PribeTix
{
    static class Program
    {
        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。引数 upnp で UPnP 画面を開きます。
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.Run(args.Length > 0 && args[0] == "upnp" ? (Form)new FormUPnP() : new FormAdapter());
        }
    }
}
