using System.Collections;

namespace GARTATRO.Models
{
    /// <summary>The web console's translations (keyed by text) and the settings that mark texts for translators.</summary>
    public class TranslationContainer
    {
        public TranslationContainer(Hashtable translations, bool addLanguage, bool textToXx, bool textToJunk)
        {
            Translations = translations;
            AddLanguage = addLanguage;
            TextToXX = textToXx;
            TextToJunk = textToJunk;
        }

        public Hashtable Translations { get; }
        public bool AddLanguage { get; }
        public bool TextToXX { get; }
        public bool TextToJunk { get; }
    }
}
