// Stand-in for the IBM Watson Natural Language Understanding service: the small word lists from which the
// stand-in computes its answers.
using System.Collections.Generic;

namespace Evrovel.Stubs.WatsonService
{
    /// <summary>
    /// Small tables of English words; every lookup is in lower case.
    /// </summary>
    internal static class Lexicon
    {
        /// <summary>
        /// Words that name the writer.
        /// </summary>
        public static readonly HashSet<string> WriterWords = new HashSet<string> { "i", "me", "my", "myself" };

        /// <summary>
        /// Function words and sentence openers: never a name, never a keyword.
        /// </summary>
        public static readonly HashSet<string> StopWords = new HashSet<string>
        {
            "a", "an", "the", "and", "but", "or", "so", "of", "in", "on", "at", "to", "for", "with", "from", "by",
            "is", "am", "are", "was", "were", "be", "been", "has", "have", "had", "do", "did", "does", "not", "no",
            "very", "all", "some", "it", "its", "we", "us", "our", "he", "him", "his", "she", "her", "they", "them",
            "their", "you", "your", "this", "that", "these", "those", "there", "here", "then", "when", "after",
            "before", "yesterday", "today", "tomorrow", "last", "named", "called", "who", "which", "what", "got",
            "will", "would", "because", "also", "too", "i", "me", "my", "myself",
        };

        /// <summary>
        /// Entity types of known names and nouns; a capitalised name not found here is a Person.
        /// </summary>
        public static readonly Dictionary<string, string> EntityTypes = Table(
            ("GeopoliticalEntity", "paris london berlin rome madrid lisbon dublin boston chicago toronto sydney tokyo france germany italy spain ireland england scotland canada australia japan mexico texas california"),
            ("Location", "alps everest thames sahara rockies"),
            ("Vehicle", "car truck van motorbike motorcycle bicycle bike boat toyota honda ford tesla volkswagen bmw"),
            ("Animal", "dog cat horse puppy kitten rabbit parrot hamster"),
            ("HealthCondition", "cancer diabetes flu asthma depression covid pneumonia dementia stroke leukemia"),
            ("EventCustody", "arrested jailed detained custody prison jail"));

        /// <summary>
        /// The emotion each word expresses.
        /// </summary>
        public static readonly Dictionary<string, string> Emotions = Table(
            ("joy", "love loved loves happy glad wonderful great joy enjoy enjoyed proud fun beautiful married laugh smile best good nice"),
            ("sadness", "sad died cry cried lonely miss missed grief lost cancer funeral depression sick"),
            ("anger", "angry hate hated furious mad arrested annoyed fight"),
            ("fear", "afraid scared worried fear anxious nervous"),
            ("disgust", "disgusting gross awful nasty"));

        public static readonly string[] EmotionNames = { "anger", "disgust", "fear", "joy", "sadness" };

        /// <summary>
        /// Categories of the service's taxonomy and the words that point at them.
        /// </summary>
        public static readonly Dictionary<string, string> Categories = Table(
            ("/family and parenting", "married wife husband father mother son daughter child children parent brother sister family"),
            ("/pets", "dog cat puppy kitten pet parrot hamster"),
            ("/health and fitness/disease", "cancer diabetes flu asthma covid pneumonia dementia sick ill hospital doctor died"),
            ("/automotive and vehicles", "car truck van toyota honda ford tesla drive drives"),
            ("/law, govt and politics/legal issues", "arrested police jail prison court custody"));

        /// <summary>
        /// The concept that each word stands for; places are concepts under their own name.
        /// </summary>
        public static readonly Dictionary<string, string> Concepts = new Dictionary<string, string>
        {
            { "married", "Marriage" }, { "wife", "Marriage" }, { "husband", "Marriage" }, { "father", "Father" },
            { "mother", "Mother" }, { "dog", "Dog" }, { "cat", "Cat" }, { "cancer", "Cancer" }, { "car", "Automobile" },
            { "toyota", "Toyota" }, { "arrested", "Arrest" }, { "police", "Police" }, { "died", "Death" },
        };

        /// <summary>
        /// Verbs with their lemma and tense; other words ending in "ed" are taken as past verbs.
        /// </summary>
        public static readonly Dictionary<string, (string Lemma, string Tense)> Verbs = new Dictionary<string, (string, string)>
        {
            { "is", ("be", "present") }, { "am", ("be", "present") }, { "are", ("be", "present") },
            { "was", ("be", "past") }, { "were", ("be", "past") }, { "has", ("have", "present") },
            { "have", ("have", "present") }, { "had", ("have", "past") }, { "owns", ("own", "present") },
            { "own", ("own", "present") }, { "lives", ("live", "present") }, { "live", ("live", "present") },
            { "loves", ("love", "present") }, { "love", ("love", "present") }, { "died", ("die", "past") },
            { "married", ("marry", "past") }, { "went", ("go", "past") }, { "goes", ("go", "present") },
            { "drives", ("drive", "present") }, { "drove", ("drive", "past") }, { "works", ("work", "present") },
            { "bought", ("buy", "past") }, { "got", ("get", "past") }, { "feel", ("feel", "present") },
            { "feels", ("feel", "present") }, { "felt", ("feel", "past") }, { "will", ("will", "future") },
        };

        private static Dictionary<string, string> Table(params (string Value, string Words)[] rows)
        {
            var table = new Dictionary<string, string>();
            foreach (var (value, words) in rows)
            {
                foreach (var word in words.Split(' '))
                {
                    table[word] = value;
                }
            }
            return table;
        }
    }
}
