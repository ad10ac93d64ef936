/*
 * Acts as the platform application object that connects AutoCAD to the PLATIUM framework and keeps
 * palettes and cached drawing settings in step with the active drawing. The constructor wires
 * messaging, text lookup, the palette set and project browser, and subscribes to document-manager
 * and system-variable events that Dispose removes again. Each time a drawing becomes active,
 * palettes are hidden or restored and a single idle reactor is moved to that drawing. That reactor
 * calls UpdateSettings whenever the editor goes idle, which copies unit and format variables into
 * DocumentSettingsVM, applies theme colours, opens the project browser once per process, and
 * switches language when the configured country code changes. Palette visibility is saved before
 * deactivation, destruction and WSCURRENT changes and restored afterwards; a static helper
 * re-labels ATHENA clipboard data so AutoCAD can read it.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Windows;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Windows.Palettes;
using ATH.GUI;
using CPL;
using NetBase;
using NetBase.VMs;
using PLATIUM.Model;
using PLATIUM.Model.Application;
using PLATIUM.Model.Definitions;
using PLATIUM.Model.Enums;
using PLATIUM.Resources;
using PLATIUM.ViewModels.Core;
using PLATIUM.Views;
using PLATIUM.Views.Controls;
using PLATIUM.Views.CommandViews;
using Cpl_Net;
using static Cpl_Net.Main;
using RalvoNor.Commands;
using Document = Autodesk.AutoCAD.ApplicationServices.Document;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Exception = System.Exception;

namespace RalvoNor
{
    internal class ATHENAApp : PlatiumApplication, IDisposable
    {
        /// <summary>
        /// ATHENAのコマンドプリフィックスです。
        /// </summary>
        internal const string CmdPrefix = "ATH";

        public PaletteSet PaletteSet { get; }
        public IPaletteCommand ProjectBrowserCmd { get; }

        /// <summary>
        /// Queues a LISP defun on the active drawing that defines the command ath_execute, which
        /// prompts with getstring and passes the answer to a LISP function of the same name. It
        /// returns false and does nothing when no drawing is open. It runs for the drawing open at
        /// load and again on each activation with a drawing, so the command is defined in whichever
        /// drawing the user switches to.
        /// </summary>
        private bool RegisterExecuteCommand()
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            if (doc != null)
            {
                // The trailing newline submits the expression; the flags activate the document, do
                // not wrap up an inactive document, and keep the text from being echoed on the
                // command line.
                doc.SendStringToExecute("(defun c:ath_execute(/) (ath_execute(getstring)))\n", true, false, false );
                return true;
            }
            return false;
        }

        #region コンストラクタ

        /// <summary>
        /// Order matters here: the message box helper is initialised before CommandVM receives its
        /// ShowMessageBox callback, and PaletteSet exists before ProjectBrowserCmd is built on it
        /// and before the handlers that use PaletteSet are subscribed.
        /// </summary>
        internal ATHENAApp(Autodesk.AutoCAD.ApplicationServices.Core.Application platFormApp) :
            base(new ATHDescription())
        {
            _PlatFormApp = platFormApp;
            // The key includes the app alias, so each alias keeps its own first-open flag for the
            // project browser.
            _KeyPbInit = new DataKey(Settings.AppAlias + "_PB_INIT");

            GeneralMessageBoxHelper.Init(NetBase.Properties.Resources.ATHENA, Settings.AppShortname);
            PLATIUM.ViewModels.Core.CommandVM.InitMessageBox(GeneralMessageBoxHelper.ShowMessageBox);

            CommandView.SetRegistryKey(Settings.RegKey + "\\CommandView");

            // After this call, TextDB lookups are served by AthTextDB, which reads from msgGet.
            TextDB.RegisterExternalDB(new AthTextDB());

            PaletteSet = new PaletteSet();
            ProjectBrowserCmd = new ProjectBrowserCmd(PaletteSet);

            Application.DocumentManager.DocumentActivated += DocumentActivated;
            Application.DocumentManager.DocumentToBeDeactivated += DocumentToBeDeactivated;
            Application.DocumentManager.DocumentToBeDestroyed += DocumentToBeDestroyed;
            Application.SystemVariableChanged += SystemVariableChanged;
            Application.SystemVariableChanging += SystemVariableChanging;

            // Only the drawing already open at load is hooked here; drawings activated later are
            // hooked in DocumentActivated.
            var doc = Application.DocumentManager.MdiActiveDocument;
            if (doc != null)
            {
                doc.CommandEnded += OnCommandEnded;
                RegisterExecuteCommand();
            }
            // This also runs when doc is null, and then no reactor is created; the first settings
            // refresh then waits for a DocumentActivated call with a drawing.
            RegisterQuiescentStateEventHandler(doc);
        }

        #endregion



        #region コンストラクタからのイベントハンドラー

        /// <summary>
        /// Attached to each drawing as it becomes active and detached in DocumentToBeDeactivated
        /// and Dispose; the handler does nothing when raised.
        /// </summary>
        private void OnCommandEnded( object sender, CommandEventArgs e )
        {
        }

        #endregion



        #region プライベート フィールド

        private readonly Autodesk.AutoCAD.ApplicationServices.Core.Application _PlatFormApp;

        /// <summary>
        /// パレットの表示状態が切り替えとして
        /// AutoCADが使用する システム変数です。
        /// </summary>
        private const string _SysVarWSCURRENT = "WSCURRENT";

        /// <summary>
        /// 初回の設定更新時にプロジェクトブラウザを開くかどうかの設定キーです。
        /// </summary>
        private readonly DataKey _KeyPbInit;

        /// <summary>
        /// 図面がアイドル状態になった時に文書設定を更新するためのリアクタです。
        /// </summary>
        EnteringQuiescentStateReactor _EnteringQuiescentStateReactor;

        // 初回の設定更新が完了したことを表します
        static bool _AppLoadComplete = false;

        // ClipboardFormat
        private const string _OEMClipboardFormat = "ATHENA-Complete";
        /// <summary>
        /// Both formats are matched as prefixes in UpdateOEMClipBoard, and an OEM format name is
        /// converted by swapping the prefix while keeping the suffix, e.g. "ATHENA-Complete"+X
        /// becomes "AutoCAD.R"+X.
        /// </summary>
        private const string _AcadClipboardFormat = "AutoCAD.R";

        #endregion



        #region オーバーライドプロパティ

        /// <summary>
        /// No current element is tracked: CurrentObject always returns null, and
        /// ResetCurrentElement below has nothing to clear.
        /// </summary>
        public override IElementRef CurrentObject => null;
        public override IBarPartDefinition CurrentBarPartDefinition { get; set; }
        public override BlockEditMode ActiveBlockEditMode { get; set; }
        public override object PlatformApplication => _PlatFormApp;
        public override int MainWindowHandle => (int)Application.MainWindow.Handle;

        #endregion



        #region オーバーライドメソッド

        public override void ResetCurrentElement()
        {
        }

        /// <summary>
        /// The base class handles the language first; TextDB's culture is then set to match so
        /// later text lookups use the same culture.
        /// </summary>
        protected override void SetLanguage( Language lang )
        {
            base.SetLanguage( lang );
            TextDB.SetLanguageCulture( GetCulture( lang ) );
        }

        #endregion



        #region DocumentManager イベント（コンストラクタで登録されます）

        /// <summary>
        /// ドキュメントがアクテイブになった時
        /// </summary>
        private void DocumentActivated( object sender , DocumentCollectionEventArgs e )
        {
            if( e == null )
                return ;
            // パレットを表示する
            if( PaletteSet != null )
            {
                // A null Document means no drawing is active, so every palette is hidden;
                // otherwise the visibility saved by the deactivation, destroy and WSCURRENT
                // handlers is restored.
                if( e.Document == null )
                {
                   // アクティブ文書が存在しないので、palette を非表示にする
                    PaletteSet.HideAll( ) ;
                }
                else
                {
               // アクティブ文書が有効である
                  // palette を Visible/Expand する
                    PaletteSet.RestoreVisible( ) ;
                }
            }

            // プロジェクトブラウザのパターン選択リストを更新する
            if( ProjectBrowserCmd != null && ProjectBrowserCmd.Active() ){
                // The browser is refreshed only while it is active, so a closed browser is not
                // rebuilt on every switch.
                ProjectBrowserCmd.Update( e.Document );
            }

            // コマンドリアクタを設定します。
            RegisterQuiescentStateEventHandler(e.Document);

            // The reactor has just been moved to the new drawing, or removed if there is none.
            // Settings are then refreshed straight away instead of at the next idle, and the
            // per-drawing CommandEnded handler and LISP command are set up again.
            if (e.Document != null)
            {
                UpdateSettings();
                e.Document.CommandEnded += OnCommandEnded;
                RegisterExecuteCommand();
            }
        }

        /// <summary>
        /// ドキュメントがディアクテイブになる時
        /// </summary>
        private void DocumentToBeDeactivated( object sender , DocumentCollectionEventArgs e )
        {
            // PaletteSet.HideAll() はACADバージョン毎に動作が違っており、
            // ACAD2017の場合はパレットモードのPaletteのナビゲーションブロックが正しく表示されなくなるので、
            // 各パレットのvisibilityをSaveして、前面ドキュメントでのHideAllを回避する。
            // （設定したパレットを表示/非表示にする場合、その処理は、各パレットに任せる）
            PaletteSet.SaveVisibilityStatus( ) ;
            // Detaching here leaves the handler attached only to the drawing that is currently
            // active; DocumentActivated attaches it to the next one.
            if( e.Document != null )
                e.Document.CommandEnded -= OnCommandEnded;
        }

        /// <summary>
        /// ドキュメントが破壊される時
        /// </summary>
        private void DocumentToBeDestroyed( object sender , DocumentCollectionEventArgs e )
        {
            // Visibility is saved before the drawing goes away, so the next DocumentActivated can
            // restore it, or hide everything if no drawing remains.
            PaletteSet.SaveVisibilityStatus( ) ;
        }

        /// <summary>
        /// システム変数が変更された時に通知されます。
        /// </summary>
        private void SystemVariableChanged( object sender , SystemVariableChangedEventArgs e )
        {
            // e が null のとき無視（ランタイムからの通知など）
            if( e == null )
                return ;
            // WSCURRENT 以外を無視
            if( e.Name != _SysVarWSCURRENT )
                return ;
            // 対象のドキュメントが存在しない場合は無視
            if( Application.DocumentManager.MdiActiveDocument == null )
                return ;
            // 影響している palette をビジブル＆リオーダするように
            PaletteSet.RestoreVisible( ) ;
        }

        /// <summary>
        /// システム変数が、変更される時に通知されます。
        /// </summary>
        private void SystemVariableChanging( object sender , SystemVariableChangingEventArgs e )
        {
            // e が null のとき無視（ランタイムからの通知なの）
            if( e == null )
                return ;
            // WSCURRENT 以外を無視
            if( e.Name != _SysVarWSCURRENT )
                return ;
            // 対象のドキュメントが存在しない場合は無視
            if( Application.DocumentManager.MdiActiveDocument == null )
                return ;
            // Paired with SystemVariableChanged: visibility is saved just before a workspace
            // change through WSCURRENT and restored just after it, and only while a drawing is
            // open.
            PaletteSet.SaveVisibilityStatus( ) ;
        }

        #endregion

        #region 図面のセーブ，画面再演算に伴う処理

        /// <summary>
        /// 図面がアイドル状態になった時に文書設定を更新するリアクタを登録します。
        /// </summary>
        private void RegisterQuiescentStateEventHandler( Document doc )
        {
            // At most one reactor exists at a time. The previous one is unsubscribed first, so
            // idle events from a drawing that is no longer active stop calling UpdateSettings; a
            // null doc leaves no reactor.
            if( _EnteringQuiescentStateReactor != null )
            {
                _EnteringQuiescentStateReactor.Dispose( );
                _EnteringQuiescentStateReactor = null;
            }
            if( doc != null )
            {
                _EnteringQuiescentStateReactor = new EnteringQuiescentStateReactor( doc , DocumentEnteringQuiescentState );
            }
        }

        #endregion



        #region 文書設定のオンメモリ キャッシング

        /// <summary>
        /// Runs on each activation and every time the active drawing goes idle, so each step copes
        /// with repeats. Theme colours are applied only while IsThemeChanged is set. The
        /// project-browser startup step runs once per process through the static _AppLoadComplete.
        /// ApplySettings runs only when the language taken from the country code differs from the
        /// current one.
        /// </summary>
        private void UpdateSettings()
        {
            UpdateDocumentSettings();

            var s = ApplicationSettingsVM.Instance;
            s.Update();

            if( s.PaletteColorSettings.IsThemeChanged )
            {
                PaletteTheme theme = null;
                // Only Themes.Dark selects the dark palette defaults; every other theme value gets
                // the light ones.
                if( s.Theme == Themes.Dark )
                {
                    theme = new PaletteTheme( PaletteThemeDefaults.DarkOverallColor );
                }
                else
                {
                    theme = new PaletteTheme( PaletteThemeDefaults.LightOverallColor );
                }

                s.PaletteColorSettings.BackgroundColor = theme.PaletteTabBackgroundColor;
                s.PaletteColorSettings.ExpanderBackgroundColor = theme.PaletteContainerBackgroundColor;
                s.PaletteColorSettings.ExpanderBorderColor = theme.PaletteContainerBackgroundColor;
                // Clearing the flag stops the colours from being recomputed on every idle until
                // the theme changes again.
                s.PaletteColorSettings.IsThemeChanged = false;
            }

            // The condition also requires PaletteSet to be non-null, and _AppLoadComplete is
            // static, so this block runs at most once per process.
            if( !_AppLoadComplete && PaletteSet != null )
            {
                /*
                 * AtheneCSS のパレットは、リリース当初から常に表示させていますが、
                 * SCC はデフォルトで非表示、かつアイコンも押しにくい位置に変更するように仕様が
                 * 変更された経緯があります。
                 * 
                 * また、 下記の条件でSCC用のプロジェクトブラウザを出現させてしまい、
                 * ATHENAへの切替ボタンが押せない状態にさせてしまいました。
                 * なお、ATHENAの場合、当該プロジェクトブラウザはこの条件では全て非表示のままです。
                 * またSCCの場合ですが、ATHENAへの切り替えボタンが正しく動作
                 * しません。 
                 * 
                 * １．ATHENAを起動する 
                 * ２．SCCに切り替える 
                 * ３．図面No.ボタン を押下してください。 
                 * <結果> 
                 * プロジェクトブラウザが開き、ATHENAへの切区替ボタンが動かない状態
                 * になります。
                 *
                 */
                bool bPbInit = true;
                // bPbInit starts as true before the stored value is read into it.
                cfgGet(_KeyPbInit, ref bPbInit);
                // `&` evaluates both sides. The browser opens only when the alias is not SCC and
                // the flag is set, and the flag is then stored as false so that a later run of
                // this block takes the restore path. For SCC, or once the flag is false, the saved
                // palette visibility is restored instead.
                if ((Settings.AppAlias != "SCC") & bPbInit)
                {
                    ProjectBrowserCmd.Run(null);
                    cfgSet(_KeyPbInit, false);
                }
                else
                {
                    PaletteSet.RestoreVisible( ) ;
                }
                _AppLoadComplete = true;
            }

            // プロジェクトブラウザのパターン選択リストを更新する
            if( ProjectBrowserCmd != null && ProjectBrowserCmd.Active() ){
                // 外部要因で情報が変えられているかもしれないので、リロード
                ProjectBrowserCmd.RefreshData( Application.DocumentManager.MdiActiveDocument );
            }

            // check Country Code
            string cc_str = "-1" ;
            // cc_str starts as "-1" before the config value is read. The string is mapped through
            // CountryCodeToLanguage, and settings are reapplied only when the result differs from
            // Settings.CurrentLanguage.
            cfgGet(new DataKey(Ath_CSharp.Main._DKCFG_COUNTRY), ref cc_str);
            Language lang = cc_str.CountryCodeToLanguage();
            if (lang != Settings.CurrentLanguage)
            {
                Settings.CurrentLanguage = lang;
                ApplySettings(null);
            }
        }

        /// <summary>
        /// 図面がアイドルになる毎に文書設定をキャッシュします。
        /// </summary>
        private void DocumentEnteringQuiescentState( object sender , EventArgs e )
        {
            UpdateSettings();
        }

        /// <summary>
        /// Copies the active drawing's unit and display variables into the DocumentSettingsVM
        /// singleton on every UpdateSettings call.
        /// </summary>
        private static void UpdateDocumentSettings()
        {
            var s = DocumentSettingsVM.Instance;

            s.Unit = acadUnitGet();
            s.IsUnitImperial = acad_unit_imperial( acadUnitGet() );
            s.BackgroundColor = System.Drawing.ColorTranslator.FromOle( AppPtr.BgColor() );

            int lunits;
            // If TryParse fails, the out value is 0. LUNITS then maps to Decimal format, LUPREC
            // and AUPREC become 0, and AUNITS 0 maps to Decimal.
            Int32.TryParse(acadGetVar("LUNITS").ToString(), out lunits);
            s.Format = ToLengthFormat(lunits);

            int luprec;
            Int32.TryParse(acadGetVar("LUPREC").ToString(), out luprec);
            s.Precision = luprec;

            int aunits;
            Int32.TryParse(acadGetVar("AUNITS").ToString(), out aunits);
            s.AngleUnit = ToAngleUnit(aunits);

            int auprec;
            Int32.TryParse(acadGetVar("AUPREC").ToString(), out auprec);
            s.AnglePrecision = auprec;
        }

        /// <summary>
        /// LUNITS の値を lFormat に詰め替えます。
        /// </summary>
        private static lFormat ToLengthFormat( int lunits )
        {
            // Only the values 1–5 are told apart, e.g. LUNITS 4 gives FormatArchitectural. Any
            // other value, including 0 from a failed parse, falls back to FormatDecimal.
            switch( lunits )
            {
                case 1:
                    return lFormat.FormatScientific;
                case 2:
                    return lFormat.FormatDecimal;
                case 3:
                    return lFormat.FormatEngineering;
                case 4:
                    return lFormat.FormatArchitectural;
                case 5:
                    return lFormat.FormatFractional;
                default:
                    return lFormat.FormatDecimal;
            }
        }

        /// <summary>
        /// AUNITS の値を AngleUnit に詰め替えます。
        /// </summary>
        private static AngleUnit ToAngleUnit( int aunits )
        {
            // Only 0 and 2 map to distinct units. 4 is grouped with the default, so 1, 3, 4 and
            // any other value all give AngleUnit.Decimal.
            switch( aunits )
            {
                case 0:
                    return AngleUnit.Decimal;
                case 2:
                    return AngleUnit.Grad;
                // 判別できないもの
                case 4:
                default:
                    return AngleUnit.Decimal;
            }
        }

        #endregion
        /// <summary>
        /// The EnteringQuiescentStateReactor is released, and the CommandEnded handler is detached
        /// from the active drawing, the only one that holds it.
        /// </summary>
        public void Dispose()
        {
            _EnteringQuiescentStateReactor?.Dispose();
            var doc = Application.DocumentManager.MdiActiveDocument;
            if (doc != null)
                doc.CommandEnded -= OnCommandEnded;

            // These unsubscriptions mirror the constructor's subscriptions one for one, so no
            // palette or reactor work is triggered after disposal.
            Application.DocumentManager.DocumentActivated -= DocumentActivated;
            Application.DocumentManager.DocumentToBeDeactivated -= DocumentToBeDeactivated;
            Application.DocumentManager.DocumentToBeDestroyed -= DocumentToBeDestroyed;
            Application.SystemVariableChanged -= SystemVariableChanged;
            Application.SystemVariableChanging -= SystemVariableChanging;
        }



        #region 内部クラス

        /// <summary>
        /// Editor の EnteringQuiescentState イベントへのハンドラー登録を管理するクラスです
        /// </summary>
        private class EnteringQuiescentStateReactor
        {
            private readonly Document _Doc;
            private readonly EventHandler _Handler;

            /// <summary>
            /// The handler delegate is stored so Dispose removes exactly the same subscription from
            /// the same drawing's Editor. A null doc makes both construction and Dispose do
            /// nothing.
            /// </summary>
            public EnteringQuiescentStateReactor(Document doc, EventHandler handler)
            {
                _Doc = doc;
                _Handler = handler;
                if (_Doc != null)
                {
                    _Doc.Editor.EnteringQuiescentState += handler;
                }
            }

            public void Dispose()
            {
                if (_Doc != null)
                {
                    _Doc.Editor.EnteringQuiescentState -= _Handler;
                }
            }
        }

        /// <summary>
        /// Keys are upper-cased before lookup. An empty result, whether missing or stored as empty,
        /// returns the original key in parentheses, e.g. "Title" looks up "TITLE" and falls back to
        /// "(Title)".
        /// </summary>
        private class AthTextDB : ITextDB
        {
            public string GetText( string key )
            {
                string msg = Cpl_Net.Main.msgGet( key.ToUpper( ) , string.Empty ) ;

                if( msg == string.Empty )
                {
                    return "(" + key + ")" ;
                }
                return msg ;
            }
        }

        #endregion



        #region クリップボード関連処理

        /// <summary>
        /// クリップボードに ATHENA 形式のデータがあり AutoCAD 形式のデータがない場合、
        /// 全データを複製したうえで ATHENA 形式のデータを AutoCAD 形式としても登録し直します。
        /// </summary>
        public static void UpdateOEMClipBoard()
        {
            IDataObject dataObject = Clipboard.GetDataObject();
            if (dataObject == null)
                return;
            String[] formats = dataObject.GetFormats();
            if (formats == null)
                return;
            bool hasOemData = false;
            // The scan stops at the first format whose name starts with either prefix: an
            // AutoCAD-prefixed one means there is nothing to do, and an OEM-prefixed one means the
            // clipboard is rebuilt.
            foreach (String format in formats)
            {
                if (format.StartsWith( _AcadClipboardFormat ))
                {
                    // 既にAutoCad形式のデータを持っている
                    return;
                }
                if (format.StartsWith(_OEMClipboardFormat))
                {
                    hasOemData = true;
                    break;
                }
            }
            if (!hasOemData)
            {
                return;
            }
            // The new object receives every readable format unchanged. In addition, each
            // OEM-prefixed format whose data is a MemoryStream is registered again under the
            // AutoCAD-prefixed name with the same stream object.
            DataObject newDataObject = new DataObject();
            if (newDataObject == null) return;
            foreach (String format in formats)
            {
                // Each format has its own try block, so one unreadable format is skipped without
                // losing the others.
                try
                {
                    object data = dataObject.GetData(format);
                    if (data != null)
                    {
                        newDataObject.SetData(format, data);
                    }
                    if (format.StartsWith(_OEMClipboardFormat))
                    {
                        MemoryStream mdata = data as MemoryStream;
                        if (mdata != null)
                        {
                            String newFormat = format.Replace(_OEMClipboardFormat, _AcadClipboardFormat);
                            newDataObject.SetData(newFormat, mdata);
                        }
                    }
                }
                catch (Exception)
                {
                    //変換出来なかったデータは無視する
                }
            }
            // If the rebuilt object cannot be placed on the clipboard, the original object is put
            // back, and a failure of that too is ignored.
            try
            {
                Clipboard.SetDataObject(newDataObject);
            }
            catch (Exception)
            {
                try
                {
                    Clipboard.SetDataObject(dataObject);
                }
                catch(Exception)
                {
                }
            }
        }

        #endregion
    }
}
