/*
 * Groups a RegisterData and a FeedBackData value as public fields behind an empty constructor, so
 * both keep their default values until assigned; FeedBackData holds a set of colors and a font
 * size, all as strings.
 */
using CommonRegister.Models;

namespace CommonRegister.ViewModels
{
    /// <summary>
    /// 在设计模式下挂载的设计数据类
    /// </summary>
    class DesignData
    {
        public RegisterData registerData;
        public FeedBackData feedBackData;

        public DesignData()
        {
        }
    }

    /// <summary>
    /// Being a struct, each DesignData holds its own copy of these values, and every string
    /// property starts as null until it is set.
    /// </summary>
    struct FeedBackData
    {
        public string TitleBackColor
        {
            get;
            set;
        }
        public string TextForeColor
        {
            get;
            set;
        }
        public string CloseForeColor
        {
            get;
            set;
        }
        public string SubmitBtnBackColor
        {
            get;
            set;
        }
        public string LinkForeColor
        {
            get;
            set;
        }
        public string MsgButtonBackColor
        {
            get;
            set;
        }
        public string TextFontSize
        {
            get;
            set;
        }
        public string SuccessIconColor
        {
            get;
            set;
        }
        public string FailedIconColor
        {
            get;
            set;
        }
    }

}
