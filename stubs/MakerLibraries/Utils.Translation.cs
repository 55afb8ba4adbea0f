// Stand-in for the maker's Utils.Translation: the languages of the interface and their resource managers.
using System.Collections.Generic;
using System.Globalization;
using System.Resources;

namespace Utils.Translation
{
    public class TranslationProviderLanguage
    {
        public static readonly TranslationProviderLanguage Pl = new TranslationProviderLanguage("pl-PL");
        public static readonly TranslationProviderLanguage En = new TranslationProviderLanguage("en-US");
        public static readonly TranslationProviderLanguage Fr = new TranslationProviderLanguage("fr-FR");
        public static readonly TranslationProviderLanguage De = new TranslationProviderLanguage("de-DE");

        private TranslationProviderLanguage(string cultureName)
        {
            Culture = new CultureInfo(cultureName);
        }

        public CultureInfo Culture { get; private set; }
    }

    public interface ITranslationProvider
    {
        /// <summary>Placeholders ($KEY$) replaced in every translated text.</summary>
        IList<KeyValuePair<string, string>> ReplacementTable { get; set; }

        void AddManager(TranslationProviderLanguage language, ResourceManager manager);
    }

    public class TranslationManager
    {
        private static readonly TranslationManager TheInstance = new TranslationManager();

        private TranslationManager()
        {
            TranslationProvider = new ResourceTranslationProvider();
            CurrentLanguage = CultureInfo.CurrentUICulture;
        }

        public static TranslationManager Instance
        {
            get { return TheInstance; }
        }

        public CultureInfo CurrentLanguage { get; set; }

        public ITranslationProvider TranslationProvider { get; private set; }

        private class ResourceTranslationProvider : ITranslationProvider
        {
            private readonly Dictionary<string, ResourceManager> _managers = new Dictionary<string, ResourceManager>();

            public ResourceTranslationProvider()
            {
                ReplacementTable = new List<KeyValuePair<string, string>>();
            }

            public IList<KeyValuePair<string, string>> ReplacementTable { get; set; }

            public void AddManager(TranslationProviderLanguage language, ResourceManager manager)
            {
                _managers[language.Culture.TwoLetterISOLanguageName] = manager;
            }
        }
    }
}
