/*
 * Runs a page where the user picks a device through five cascading combo boxes: manufacturer,
 * device name, model, country and carrier. Each selection handler passes the picked DeviceInfoDB
 * record to the shared RepairSelectedViewModel, reads back the list for the next level, empties
 * the later boxes and binds the new list. Each box has a prompt TextBlock beside it that holds a
 * localized hint while nothing is chosen and is emptied once a value is picked. The carrier pick
 * stores the final record on the view model, and the download button goes on only when a carrier
 * and an IMEI are both present. The IMEI button is repositioned relative to the IMEI image on load
 * and after every layout pass.
 */
using AppService.Component;
using AppService.Core;
using ReibootForAndroid.Controls;
using ReibootForAndroid.Database;
using ReibootForAndroid.Dialog;
using ReibootForAndroid.Manager;
using ReibootForAndroid.ViewModel;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using TS.UI.Presentations;

namespace ReibootForAndroid.Views.RepairSystemView
{
    /// <summary>
    /// RepairSelectedView.xaml 的交互逻辑
    /// </summary>
    public partial class RepairSelectedView : PageBase
    {
        /// <summary>
        /// 语言服务
        /// </summary>
        private ILanguageService lanService;


        /// <summary>
        /// 初始化生产厂商列表
        /// </summary>
        public List<string> Manufacturer { get; set; }

        /// <summary>
        /// 机型信息数据库
        /// </summary>
        private DeviceInfoDB deviceInfoDb { get; set; }

        #region -- 构造方法  --

        /// <summary>
        /// 构造方法
        /// </summary>
        public RepairSelectedView()
        {
            InitializeComponent();
            // Starts empty; every selection handler overwrites it with the record picked at its
            // level, so it holds the deepest pick made so far.
            this.deviceInfoDb = null;
            this.lanService = IoC.Get<ILanguageService>();

            //修复选择界面 --》加载厂商
            ViewModelLocator.GetInstance().RepairSelectedViewModel.InitInfoList();
            // The list is read only after InitInfoList has run on the line above, and it seeds the
            // first level of the cascade.
            List<DeviceInfoDB> deviceInfoDBs = ViewModelLocator.GetInstance().RepairSelectedViewModel.InitListInfo;

            this.boxManu.ItemsSource = deviceInfoDBs;
            // DisplayMemberPath names the property of each DeviceInfoDB that the box shows; each
            // later box uses its own property in the same way.
            this.boxManu.DisplayMemberPath = "manufacturer";

            this.ShowStatus = true;
            this.CanNavigate = true;

            // Path of the page that back navigation returns to.
            this.BackParam = "/ReibootForAndroid;component/Views/RepairSystemView/RepairMainView.xaml";
            //为视图绑定语言变更事件处理方法
            this.lanService.LanguageChangedEvent += LanguageService_LanguageChanged;

            // The page is its own binding source, so XAML bindings such as MoreDeviceCommand
            // resolve against its properties.
            this.DataContext = this;
            this.Loaded += RepairSelectedView_Loaded;
        }

        #endregion

        #region -- 事件处理  --

        /// <summary>
        /// 
        ///获取IMEI,动态布局，改变位置
        ///
        ///背景：原有的IMEI无法Grid自适应（IMEI，Image,搜索布局在同一行，而且前后位置停不定）需要改变，需要这样：IMEI，Image在一行，Grid居中
        ///      搜索布局需要在框框的后面，这里就遇到是分两种情况改变（前或者后）,开发水平有限，这也是最笨的解决办法
        /// 
        ///原来：原来的界面位置（搜索布局，IMEI,Image）
        ///
        /// 未开发前：
        ///             IMEI,Image前布局 布局（搜索在图标前面）/        IMEI,Image布局（搜索在图标右边面）      / 设备没有图标布局      /      
        ///
        /// 开发后：（总共有四种情况 ）
        ///             IMEI,Image新布局（搜索在图标前面）/        IMEI,Image布局（搜索在图标右边面）      / 设备没有图标布局  
        ///             IMEI,Image设备没图标布局（搜索在图标前面）/ 设备没图标布局（搜索在IMEI图标后面）
        ///             
        ///实现目的是：当DIM出来时，ById出来时，不显示图标问文字，文字换行，这样IMEI，Image,搜索布局都跟着改变
        ///
        ///   1.搜索布局的位置在改变，不在父布局上改变，使用TranslatePoint去获取未改变之前的位置，
        ///     并且为了改变的下一级的页面回退是能回到正确的布局上，需要根据当前IMEI的输入的长度去判断，并且监听长度变画处理（有难度）
        ///   2.在父布局上直接改变，其他的布局也跟着改变
        /// </summary>
        private void RepairSelectedView_Loaded(object sender, RoutedEventArgs e)
        {
            // Takes the IMEI image's top-left corner in gridLayout coordinates, so the button
            // follows the image wherever the layout has moved it.
            Point point =  imageIMEI.TranslatePoint(new Point(0, 0), gridLayout);
            double marginTop = point.Y + 3;
            // Example: an image at (100, 20) in the grid gives the button a margin of left 130 and
            // top 23.
            double marginLeft = point.X + 30;

            this.btnGetImei.Margin = new Thickness(marginLeft, marginTop, 0, 0);
        }


        /// <summary>
        /// 布局更新完成后执行
        /// </summary>
        private void gridLayout_LayoutUpdated(object sender, EventArgs e)
        {
            // Repeats the positioning after each layout pass; the null arguments are harmless
            // because the Loaded handler does not read them.
            RepairSelectedView_Loaded(null, null);
        }



        /// <summary>
        /// 切换语言
        /// </summary>
        private void LanguageService_LanguageChanged(object sender, EventArgs e)
        {
			// A prompt whose text is empty stands for a level that has a value chosen, so only the
			// prompts still showing a hint are re-read in the new language.
			if (this.txtModel.Text != "")
			{
				this.txtModel.Text = this.lanService.GetString("repair_select_device_model");
			}
			if (this.txtContry.Text != "")
			{
				this.txtContry.Text = this.lanService.GetString("repair_select_device_country");
			}
			if (this.txtCarrier.Text != "")
			{
				this.txtCarrier.Text = this.lanService.GetString("repair_select_device_operator");
			}
		}



        /// <summary>
        /// 生产厂家选择
        /// </summary>
        private void Manu_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // True for any real change, whether an item was added, removed or both.
            if (e.RemovedItems.Count > 0 || e.AddedItems.Count != 0)
            {
                this.deviceInfoDb = (DeviceInfoDB)this.boxManu.SelectedValue;

                ViewModelLocator.GetInstance().RepairSelectedViewModel.SetManuInfo(this.deviceInfoDb);
                List<DeviceInfoDB> deviceInfoDbs = ViewModelLocator.GetInstance().RepairSelectedViewModel.ManuInfo;

                // Every later box is emptied, so an earlier name, model, country or carrier cannot
                // stay on screen under a new manufacturer; an empty string bound as a source
                // yields no items.
                this.boxName.ItemsSource = "";
                this.boxModel.ItemsSource = "";
                this.boxContry.ItemsSource = "";
                this.boxCarrier.ItemsSource = "";

                this.boxName.ItemsSource = deviceInfoDbs;
                this.boxName.DisplayMemberPath = "device_name";

                // Hides the manufacturer prompt now that a manufacturer is shown.
                this.txtManu.Text = "";
                // The later boxes were just emptied, so their placeholders are shown again.
                this.txtName.Text = this.lanService.GetString("repair_select_device_name");
                this.txtModel.Text = this.lanService.GetString("repair_select_device_model");
                this.txtContry.Text = this.lanService.GetString("repair_select_device_country");
                this.txtCarrier.Text = this.lanService.GetString("repair_select_device_operator");
            }
        }


        /// <summary>
        /// 编码
        /// </summary>
        private void boxIMEI_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Input is rejected unless the typed chunk contains a digit; typing "7" goes through
            // and typing "a" is blocked.
            e.Handled = !System.Text.RegularExpressions.Regex.IsMatch(e.Text, @"[0-9]+");
        }


        /// <summary>
        /// 设备名称选择
        /// </summary>
        private void Name_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count > 0 || e.AddedItems.Count != 0)
            {
                // Replacing this box's list from an earlier handler clears its selection and
                // raises this event with a null value; returning here leaves the later boxes as
                // that handler set them.
                if (this.boxName.SelectedValue == null)
                {
                    return;
                }

                this.deviceInfoDb = (DeviceInfoDB)this.boxName.SelectedValue;
                //需要在ViewModel中获取设备名
                ViewModelLocator.GetInstance().RepairSelectedViewModel.SetModelInfo(this.deviceInfoDb);
                List<DeviceInfoDB> deviceInfoDbs = ViewModelLocator.GetInstance().RepairSelectedViewModel.ModelInfo;
                // Only the levels after device name are emptied; the manufacturer and name boxes
                // keep their choices.
                this.boxModel.ItemsSource = "";
                this.boxContry.ItemsSource = "";
                this.boxCarrier.ItemsSource = "";

                this.boxModel.ItemsSource = deviceInfoDbs;
                this.boxModel.DisplayMemberPath = "model";

                this.txtName.Text = "";
                // An empty prompt means that level had a value before; its list was just emptied,
                // so the hint is put back. Prompts that still show a hint are left as they are.
                if (this.txtModel.Text == "")
                {
                    this.txtModel.Text = this.lanService.GetString("repair_select_device_model");
                }
                if (this.txtContry.Text == "")
                {
                    this.txtContry.Text = this.lanService.GetString("repair_select_device_country");
                }
                if (this.txtCarrier.Text == "")
                {
                    this.txtCarrier.Text = this.lanService.GetString("repair_select_device_operator");
                }
            }
        }


        /// <summary>
        /// 机型选择
        /// </summary>
        private void Model_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count > 0 || e.AddedItems.Count != 0)
            {
                // Same guard as the name box: a null value comes from the list being rebound by an
                // earlier level.
                if (this.boxModel.SelectedValue == null)
                {
                    return;
                }

                this.deviceInfoDb = (DeviceInfoDB)this.boxModel.SelectedValue;
                ViewModelLocator.GetInstance().RepairSelectedViewModel.SetCountryInfo(this.deviceInfoDb);
                List<DeviceInfoDB> deviceInfoDbs = ViewModelLocator.GetInstance().RepairSelectedViewModel.ContryInfo;

                // Only country and carrier come after model, so only those two are emptied.
                this.boxContry.ItemsSource = "";
                this.boxCarrier.ItemsSource = "";

                this.boxContry.ItemsSource = deviceInfoDbs;
                this.boxContry.DisplayMemberPath = "contry";

                this.txtModel.Text = "";

                // Restores the country and carrier hints only where a value had been chosen
                // before.
                if (this.txtContry.Text == "")
                {
                    this.txtContry.Text = this.lanService.GetString("repair_select_device_country");
                }

                if (this.txtCarrier.Text == "")
                {
                    this.txtCarrier.Text = this.lanService.GetString("repair_select_device_operator");
                }
            }
        }



        /// <summary>
        /// 国家选择
        /// </summary>
        private void Contry_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count > 0 || e.AddedItems.Count != 0)
            {
                // A null value here comes from the model handler rebinding this box.
                if (this.boxContry.SelectedValue == null)
                {
                    return;
                }

                this.deviceInfoDb = (DeviceInfoDB)this.boxContry.SelectedValue;
                ViewModelLocator.GetInstance().RepairSelectedViewModel.SetCarrierInfo(this.deviceInfoDb);
                List<DeviceInfoDB> deviceInfoDbs = ViewModelLocator.GetInstance().RepairSelectedViewModel.CarrierInfo;
                // Carrier is the only level after country, so it is the only box emptied.
                this.boxCarrier.ItemsSource = "";

                this.boxCarrier.ItemsSource = deviceInfoDbs;
                this.boxCarrier.DisplayMemberPath = "carrier";

                this.txtContry.Text = "";
                if (this.txtCarrier.Text == "")
                {
                    this.txtCarrier.Text = this.lanService.GetString("repair_select_device_operator");
                }
            }
        }



        /// <summary>
        /// 运营商选择
        /// </summary>
        private void Carrier_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count > 0 || e.AddedItems.Count != 0)
            {
                // A null value comes from the country handler rebinding the carrier list.
                if (this.boxCarrier.SelectedValue == null)
                {
                    return;
                }

                this.deviceInfoDb = (DeviceInfoDB)this.boxCarrier.SelectedValue;
                this.txtCarrier.Text = "";

                // Only the carrier step stores the record on the view model, so DeviceInfo is set
                // only once the full cascade has been walked.
                ViewModelLocator.GetInstance().RepairSelectedViewModel.DeviceInfo = this.deviceInfoDb;
            }
        }


        /// <summary>
        /// The "device not listed" link: lets the user send the device's brand, name and model.
        /// </summary>
        public RelayCommand MoreDeviceCommand
        {
            get
            {
                // A new command object is built each time the property is read.
                return new RelayCommand(p =>
                {
                    var dialog = new SendDeviceInfoDialog
                    {
                        Owner = Application.Current.MainWindow,
                        WindowStartupLocation = WindowStartupLocation.CenterOwner
                    };
                    // ShowDialog is modal, so the page waits here until the dialog is closed; it
                    // is centred on the main window that owns it.
                    dialog.ShowDialog();
                });
            }
        }

        /// <summary>
        /// 跳转下载方法
        /// </summary>
        private void Btn_download_Click(object sender, RoutedEventArgs e)
        {
            // The report is sent before validation, so every click is counted, including those
            // that are then rejected.
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AndroidRepair, GAction.SelectDevciePageNext, "");

            // A carrier selection implies that every earlier level was picked; the IMEI is read
            // from the view model, not from the text box.
            if (this.boxCarrier.SelectedValue == null || string.IsNullOrEmpty(ViewModelLocator.GetInstance().RepairSelectedViewModel.DeviceIMEI))
            {
                OkMessageDialogCustom.ShowMessage(this.lanService.GetString("repair_select_msg"), "", TS.UI.Controls.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return;
            }

            // Navigation runs on the UI thread and uses this page's Frame, so the download page
            // opens in the same frame.
            Execute.OnUIThread(() => { NavigationCommands.GoToPage.Execute("/ReibootForAndroid;component/Views/RepairSystemView/RepairDownloadView.xaml", this.Frame); });

        }

        #endregion
    }
}
