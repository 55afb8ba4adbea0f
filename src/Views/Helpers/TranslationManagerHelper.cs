/*
 * Registers a resource manager for each of four languages with the shared translation provider,
 * then sets the replacement table, which maps both APP_NAME and FULL_APP_NAME to the same product
 * name.
 */
using System.Collections.Generic;
using System.Resources;
using Language;
using Utils.Translation;

namespace iBardWpfClient.Views.Helpers
{
    public static class TranslationManagerHelper
    {
        public static void Init()
        {
            TranslationProviderLanguage pl = TranslationProviderLanguage.Pl;
            TranslationProviderLanguage en = TranslationProviderLanguage.En;
            TranslationProviderLanguage fr = TranslationProviderLanguage.Fr;
            TranslationProviderLanguage de = TranslationProviderLanguage.De;

            ITranslationProvider transProvider = TranslationManager.Instance.TranslationProvider;

            // Each manager reads from a resource class's type, so one language's translations come
            // from that one class.
            transProvider.AddManager(pl, new ResourceManager(typeof(ResourcePl)));
            transProvider.AddManager(en, new ResourceManager(typeof(ResourceEn)));
            transProvider.AddManager(fr, new ResourceManager(typeof(ResourceFr)));
            transProvider.AddManager(de, new ResourceManager(typeof(ResourceDe)));

            // Assigning a new list replaces any table set before rather than adding to it.
            transProvider.ReplacementTable = new List<KeyValuePair<string, string>>() {
                new KeyValuePair<string, string>("APP_NAME", "iBard24"),
                new KeyValuePair<string, string>("FULL_APP_NAME", "iBard24")
                };
        }
    }
}
