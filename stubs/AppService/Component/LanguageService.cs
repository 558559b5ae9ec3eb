// Stand-in for the vendor application framework's language service (AppService.Component:
// ILanguageService, its exported implementation and Components.LanSer). Init loads, of the language
// files it is given, the one for the requested culture (null: the system's UI culture) that exists
// beside the program, else en, else the first that exists, into the application's resources; its
// CultureName entry becomes CurrentInfo.Culture, and LanguageChangedEvent reports the change.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using AppService.Core;

namespace AppService.Component
{
    public class LanguageInfo
    {
        public string Culture { get; set; }
    }

    public class LanguageChangedEventArgs : EventArgs
    {
        public LanguageChangedEventArgs(LanguageInfo newValue)
        {
            NewValue = newValue;
        }

        public LanguageInfo NewValue { get; private set; }
    }

    public interface ILanguageService
    {
        LanguageInfo CurrentInfo { get; }
        event EventHandler<LanguageChangedEventArgs> LanguageChangedEvent;
        void Init(CultureInfo culture, List<Uri> languageFiles);
        string GetString(string key);
    }

    [Export(typeof(ILanguageService))]
    public class LanguageService : ILanguageService
    {
        private ResourceDictionary current;

        public LanguageInfo CurrentInfo { get; private set; }

        public event EventHandler<LanguageChangedEventArgs> LanguageChangedEvent;

        public void Init(CultureInfo culture, List<Uri> languageFiles)
        {
            culture = culture ?? CultureInfo.CurrentUICulture;
            List<Uri> existing = languageFiles.Where(u => File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, u.AbsolutePath.TrimStart('/')))).ToList();
            Uri file = existing.FirstOrDefault(u => Name(u) == culture.Name.Replace("-", string.Empty).ToLowerInvariant())
                ?? existing.FirstOrDefault(u => Name(u) == culture.TwoLetterISOLanguageName)
                ?? existing.FirstOrDefault(u => Name(u) == "en")
                ?? existing.FirstOrDefault();
            if (file == null)
            {
                throw new FileNotFoundException("No language file beside the program.");
            }
            ResourceDictionary dictionary = new ResourceDictionary() { Source = file };
            ICollection<ResourceDictionary> merged = Application.Current.Resources.MergedDictionaries;
            merged.Remove(current);
            merged.Add(dictionary);
            current = dictionary;
            CurrentInfo = new LanguageInfo() { Culture = dictionary["CultureName"] as string };
            LanguageChangedEvent?.Invoke(this, new LanguageChangedEventArgs(CurrentInfo));
        }

        public string GetString(string key)
        {
            return current?[key] as string;
        }

        private static string Name(Uri file)
        {
            return Path.GetFileNameWithoutExtension(file.AbsolutePath).ToLowerInvariant();
        }
    }

    public static class Components
    {
        public static ILanguageService LanSer
        {
            get { return IoC.Get<ILanguageService>(); }
        }
    }
}
