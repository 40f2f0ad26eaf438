/*
 * Lets the user pick one of four battery display styles on a rooted phone and applies the choice
 * by replacing resource files under \windows. Tapping a preview sets the static state field and
 * shows the matching preview through ShowOuter. The check button runs modify, which reads the
 * system language from the registry and then either copies a prepared file with addmui or removes
 * the language files with origin and deletemui. The chosen state is saved in isolated storage and
 * restored on the next page load, and a successful apply offers a reboot.
 */
using Microsoft.Phone.Controls;
using System;
using System.Windows;
using System.IO.IsolatedStorage;
using System.Windows.Controls;
using System.Windows.Navigation;
using WP7RootToolsSDK;
using Microsoft.Phone.Shell;
using System.Windows.Input;
using CSharp___DllImport;


namespace BatteryPercent
{
    /// <summary>
    /// The enum order is not the ShowOuter number: Heng, Shu and Yuan map to 2, 3 and 4, and Moren
    /// maps to 1, so the preview numbers have to be kept in step by hand.
    /// </summary>
    internal enum shape
    {
       Heng,
       Shu,
       Yuan,
       Moren,
    }


    public partial class MainPage : PhoneApplicationPage
    {

        #region 向磁盘写入变量
        /// <summary>
        /// Holds the keys "first" and "state"; values added here only persist once Save is called.
        /// </summary>
        private IsolatedStorageSettings setting = IsolatedStorageSettings.ApplicationSettings;
        /// <summary>
        /// Set to true only on the load that creates the "first" key.
        /// </summary>
        public bool IsFirst = false;

        /// <summary>
        /// Static, so every MainPage instance shares one selection; tap handlers write it, Loaded
        /// restores it and modify reads it.
        /// </summary>
        private static shape state;
        #endregion


        #region 设置语言
        /// <summary>
        /// Filled at the start of modify, before addmui or origin use it; it is null until then.
        /// </summary>
        private string lang;
        #endregion

        #region 页面构造
        public MainPage()
        {
            InitializeComponent();


            //预先设置这些图片的可视性，防止开机出来抖动
            outMoren.Visibility = Visibility.Collapsed;
            outHeng.Visibility = Visibility.Collapsed;
            outShu.Visibility = Visibility.Collapsed;
            outYuan.Visibility = Visibility.Collapsed;

            imgBanner.Visibility = Visibility.Collapsed;
            tbBanner.Visibility = Visibility.Collapsed;


            // The check button runs modify; the two menu items start the external program and open
            // the about page.
            ApplicationBar = new ApplicationBar();
            ApplicationBar.IsVisible = true;
            ApplicationBar.IsMenuEnabled = true;
            ApplicationBarIconButton appBarSaveButton = new ApplicationBarIconButton(new Uri("appbar.check.rest.png", UriKind.Relative));
            appBarSaveButton.Text = AppResources.tOk;
            appBarSaveButton.Click += new EventHandler(modify);
            ApplicationBar.Buttons.Add(appBarSaveButton);
            ApplicationBarMenuItem menu1=new ApplicationBarMenuItem(AppResources.tBarJiedian);
            ApplicationBarMenuItem menu2 = new ApplicationBarMenuItem(AppResources.tBarAbout);
            menu1.Click += new EventHandler(onJiedianClick);
            menu2.Click+=new EventHandler(onAboutClick);
            ApplicationBar.MenuItems.Add(menu1);
            ApplicationBar.MenuItems.Add(menu2);
        }
        #endregion

        /// <summary>
        /// Runs the first-run check and then restores the saved style, so the preview matches what
        /// was applied before.
        /// </summary>
        void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            //检查设备的Root
           if(!WP7RootToolsSDK.Environment.HasRootAccess())
           {
               // The page keeps running after this notice. Without root, the registry and file
               // calls in modify throw, and modify shows the error.
               MessageBox.Show(AppResources.tRoot);//提示没有Root不能运行
           }


            //检查是否是首次运行
            //如果不存在first就是第一次进行操作
            if (setting.Contains("first") == false)
            {
                // The key's value is never read; only its presence marks that the app has run
                // before.
                IsFirst = true;
                setting.Add("first", 1);
                setting.Save();
                imgBanner.Visibility = Visibility.Visible;
                tbBanner.Visibility = Visibility.Visible;
            }
            else
            {
                IsFirst = false;
            }

            //如果不存在state变量，即state获取失败，程序认为这是从来没有修改过的默认电池
            if (setting.Contains("state") == false)
            {
                // With no stored style, Moren is assumed and written at once, so later loads take
                // the else branch.
                state = shape.Moren;
                setting.Add("state", state);
                setting.Save();
                ShowOuter(1);
            }
            //如果存储器中存在state变量
            else
            {
                // The enum was stored as the object itself, so it is unboxed by a direct cast; a
                // value outside the four names falls to the default preview.
                state = (shape)setting["state"];
                switch (state)
                {
                    case shape.Heng: ShowOuter(2);
                        break;

                    case shape.Shu: ShowOuter(3);
                        break;

                    case shape.Yuan: ShowOuter(4);
                        break;

                    default: ShowOuter(1);
                        break;

                        }
            }
        }


        #region 修改
        /// <summary>
        /// Applies the current state. Any failure in the registry read or the file work lands in
        /// the catch, which returns before Save or the reboot prompt.
        /// </summary>
        private void modify(object sender, EventArgs e)
        {
            try
            {
                // The DWORD is written as eight hex digits and the last four are kept; for example
                // 0x0001ABCD gives "0001ABCD", then "ABCD". That text becomes part of the .mui
                // file name.
                lang = WP7RootToolsSDK.Registry.GetDWordValue(WP7RootToolsSDK.RegistryHyve.LocalMachine, "MUI", "sysLang").ToString("X8").Substring(4);


                if (state == shape.Heng)
                {
                    // Each non-Moren state copies its own prepared file, told apart only by the
                    // .h, .s or .y suffix.
                    addmui("tshres.262.dll.h", lang);
                }
                if (state == shape.Shu)
                {
                    addmui("tshres.262.dll.s", lang);
                }
                if (state == shape.Yuan)
                {
                    addmui("tshres.262.dll.y", lang);
                }
                if (state == shape.Moren)
                {
                    origin();
                }
                // The choice is stored only after the file work, so if that throws, the stored
                // style stays as it was.
                setting["state"] = state;
            }
            catch (Exception ex)
            {
                // The registry or file work failed: show why, and offer no reboot.
                MessageBox.Show(ex.Message);
                return;
            }
            setting.Save();
            if (MessageBox.Show(AppResources.tMsg, AppResources.tMsgTitle, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                // Reboots only when the user presses OK; Cancel leaves the file change in place
                // without a reboot.
                Phone.OS.Shutdown(EWX.EWX_REBOOT);
            }
        }
        #endregion

        #region 恢复默认
        /// <summary>
        /// Removes the language's file and three fixed codes. When lang equals one of them, the
        /// repeated call finds nothing left and does nothing.
        /// </summary>
        private void origin()
        {
            deletemui(lang);
            deletemui("0804");
            deletemui("0409");
            deletemui("0404");
        }
        #endregion



        #region 关于
        private void onAboutClick(object sender, EventArgs e)
        {
            this.NavigationService.Navigate(new Uri("/about.xaml", UriKind.Relative)); 
        }
        #endregion



        #region 删除资源文件
        private void deletemui(string loc)
        {
            // For example, loc "ABCD" gives tshres.262.dll.ABCD.mui and tshres.262.dll.ABCD.1.mui.
            string nameMui = "tshres.262.dll." + loc + ".mui";
            string nameEmui = "tshres.262.dll." + loc + ".1.mui";
            // Clears the .1.mui name first, because the rename below reuses that name.
            if (FileSystem.FileExists("\\windows\\" + nameEmui))
            { 
                FileSystem.DeleteFile("\\windows\\" + nameEmui);
            }
            if (FileSystem.FileExists("\\windows\\" + nameMui))
            {
                // The .mui file is renamed to the .1.mui name and deleted under it, so neither
                // name remains afterwards.
                FileSystem.RenameFile("\\windows\\" + nameMui, "\\windows\\" + nameEmui);
                FileSystem.DeleteFile("\\windows\\" + nameEmui);
            }

        }
        #endregion


        #region 添加mui文件
        /// <summary>
        /// Clears the target language's file and the "0409" file, then copies the prepared file
        /// under the language's .mui name. Because deletemui ran first, that name is free for the
        /// copy.
        /// </summary>
        private void addmui(string dllname, string _lang)
        {
            deletemui(_lang);
            deletemui("0409");
            FileSystem.CopyFile(@"\Applications\Install\475e2474-f5c9-4b45-b5d7-3b33c1029592\Install\"+dllname, @"\windows\tshres.262.dll."+_lang+".mui");
        }
        #endregion



        #region 主界面
        #region 结点
        private void onJiedianClick(object sender, EventArgs e)
        {
            // Starts the program at that path through the root tools; the page itself does not
            // change.
            WP7RootToolsSDK.Environment.ShellExecute(@"\windows\BatteryUXSplash.exe");
        }
        #endregion



        //应用修改的电池
        #region c1及其调用
        private void c1_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {

            // Taps only change the in-memory choice and the preview; nothing on disk changes until
            // modify runs.
            state = shape.Moren;
            ShowOuter(1);

        }
        //应用修改的电池
        private void c2_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {

            state = shape.Heng;
            ShowOuter(2);
        }
        //应用修改的电池
        private void c3_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {

            state = shape.Shu;
                    ShowOuter(3);
        }
        //应用修改的电池
        private void c4_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
    
            state = shape.Yuan;
                    ShowOuter(4);
        }






        #region 固定的缓存输出
        /// <summary>
        /// Shows only the preview for n, with 1 to 4 mapped as in the enum note. Any other n leaves
        /// every visibility unchanged.
        /// </summary>
        void ShowOuter(int n)
        {

            switch (n)
            {
                case 1: outMoren.Visibility = Visibility.Visible;
                    outHeng.Visibility = Visibility.Collapsed;
                    outShu.Visibility = Visibility.Collapsed;
                    outYuan.Visibility = Visibility.Collapsed;
                    break;

                case 2: outMoren.Visibility = Visibility.Collapsed;
                    outHeng.Visibility = Visibility.Visible;
                    outShu.Visibility = Visibility.Collapsed;
                    outYuan.Visibility = Visibility.Collapsed;
                    break;

                case 3: outMoren.Visibility = Visibility.Collapsed;
                    outHeng.Visibility = Visibility.Collapsed;
                    outShu.Visibility = Visibility.Visible;
                    outYuan.Visibility = Visibility.Collapsed;
                    break;
                case 4: outMoren.Visibility = Visibility.Collapsed;
                    outHeng.Visibility = Visibility.Collapsed;
                    outShu.Visibility = Visibility.Collapsed;
                    outYuan.Visibility = Visibility.Visible;
                    break;
            }
        }
        #endregion
        #endregion
        #endregion



        #region 弹出菜单内关于“软件声明”项
        /// <summary>
        /// Opens the same about page as the menu item; the banner is only visible on the first run.
        /// </summary>
        private void tbBanner_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            this.NavigationService.Navigate(new Uri("/about.xaml", UriKind.Relative));
        }
        #endregion
    }
}
