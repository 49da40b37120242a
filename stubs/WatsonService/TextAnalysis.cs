// Stand-in for the IBM Watson Natural Language Understanding service: it computes each feature from the text
// it is sent, with the word lists of Lexicon, and answers in the service's JSON shape.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace Evrovel.Stubs.WatsonService
{
    /// <summary>
    /// The words, sentences, entities and relations of one text.
    /// </summary>
    public class TextAnalysis
    {
        private const string DbpediaPrefix = "http://dbpedia.org/resource/";
        /// <summary>
        /// Names are found by capitalisation alone, with "I" and "me" for the writer; the service
        /// finds entities and relations with trained models, not fixed patterns.
        /// </summary>
        private const string Name = @"\b(?:I|[Mm]e|[A-Z][a-z]+(?: [A-Z][a-z]+)*)\b";

        /// <summary>
        /// Relation phrases: the relation type, the pattern with its two arguments a and b, and
        /// whether b needs no entity (a free-text cause).
        /// </summary>
        private static readonly (string Type, Regex Pattern, bool FreeTarget)[] RelationPhrases =
        {
            ("spouseOf", new Regex($@"(?<a>{Name}) (?:is|am|are|was|were) married to (?<b>{Name})"), false),
            ("parentOf", new Regex($@"(?<a>{Name}) (?:is|am|was) the (?:father|mother|parent) of (?<b>{Name})"), false),
            ("ownerOf", new Regex($@"(?<a>{Name}) (?:has|have|had) an? [a-z]+ (?:named|called) (?<b>{Name})"), false),
            ("ownerOf", new Regex($@"(?<a>{Name}) (?:owns|own|owned|has|have|had|drives|drive) an? (?:new |old )?(?<b>[A-Za-z]+)"), false),
            ("residesIn", new Regex($@"(?<a>{Name}) (?:lives|live|lived) in (?<b>{Name})"), false),
            ("diedOf", new Regex($@"(?<a>{Name}) died (?:of|from) (?<b>(?:(?:an?|the|his|her) )?[A-Za-z]+)"), true),
            ("hasAttribute", new Regex($@"(?<a>{Name}) (?:has|have|had|suffers from) (?<b>[a-z]+)"), false),
            ("affectedBy", new Regex($@"(?<a>{Name}) (?:was|were|got|has been) (?<b>arrested|jailed|detained)"), false),
        };

        private readonly string _text;
        private readonly List<Entity> _entities = new List<Entity>();

        public List<Span> Words { get; } = new List<Span>();

        public List<Span> Sentences { get; } = new List<Span>();

        public TextAnalysis(string text)
        {
            _text = text;
            foreach (Match sentence in Regex.Matches(text, @"[^.!?\s][^.!?]*[.!?]*"))
            {
                var span = new Span(sentence.Value.TrimEnd(), sentence.Index, Sentences.Count);
                Sentences.Add(span);
                foreach (Match word in Regex.Matches(span.Text, @"[A-Za-z]+(?:'[A-Za-z]+)?"))
                {
                    Words.Add(new Span(word.Value, span.Start + word.Index, span.Index));
                }
            }
            FindEntities();
        }

        /// <summary>
        /// The answer to /v1/analyze for the requested features.
        /// </summary>
        public Dictionary<string, object> Answer(JObject features, bool returnAnalyzedText)
        {
            // Usage counts one text unit whatever the length, and the language is always "en"; the
            // service counts a unit per 10,000 characters and detects the language.
            var answer = new Dictionary<string, object>
            {
                ["usage"] = new { text_units = 1, text_characters = _text.Length, features = features.Count },
                ["language"] = "en",
            };
            if (returnAnalyzedText)
            {
                answer["analyzed_text"] = _text;
            }

            foreach (var feature in features.Properties())
            {
                var options = feature.Value as JObject ?? new JObject();
                // A missing limit means 50 for every feature here; the service's defaults vary by
                // feature, such as 3 for categories and 8 for concepts.
                var limit = (int?)options["limit"] ?? 50;
                switch (feature.Name)
                {
                    case "categories":
                        answer["categories"] = Categories((bool?)options["explanation"] ?? false).Take(limit);
                        break;
                    case "concepts":
                        answer["concepts"] = Concepts().Take(limit);
                        break;
                    case "emotion":
                        // The document and targets options are ignored, so only a whole-document
                        // score comes back; the service also scores each requested target.
                        answer["emotion"] = new { document = new { emotion = EmotionOf(Words) } };
                        break;
                    case "entities":
                        answer["entities"] = EntitiesAnswer(options).Take(limit);
                        break;
                    case "keywords":
                        answer["keywords"] = Keywords(options).Take(limit);
                        break;
                    case "relations":
                        answer["relations"] = Relations();
                        break;
                    case "semantic_roles":
                        answer["semantic_roles"] = SemanticRoles(options).Take(limit);
                        break;
                    case "sentiment":
                        // Targets are ignored here too, so only the document sentiment is
                        // returned, unlike the service, which also scores each requested target.
                        answer["sentiment"] = new { document = SentimentOf(Words) };
                        break;
                    case "syntax":
                        answer["syntax"] = Syntax(options);
                        break;
                }
            }
            return answer;
        }

        #region Entities

        /// <summary>
        /// The writer's words make one Person; a run of capitalised words is a name, typed by the
        /// table or, after "a dog named", by the noun before it, else a Person; a table noun is an
        /// entity of its own unless a name follows it.
        /// </summary>
        private void FindEntities()
        {
            for (var i = 0; i < Words.Count; i++)
            {
                var word = Words[i];
                var lower = word.Text.ToLowerInvariant();
                if (Lexicon.WriterWords.Contains(lower))
                {
                    AddMention("Person", "\0writer", word, 0.95);
                }
                else if (IsNamePart(word))
                {
                    var end = i;
                    while (end + 1 < Words.Count && IsNamePart(Words[end + 1]) && Words[end + 1].Start == Words[end].End + 1)
                    {
                        end++;
                    }
                    var name = new Span(_text.Substring(word.Start, Words[end].End - word.Start), word.Start, word.Index);
                    var key = name.Text.ToLowerInvariant();
                    // A capitalised name that is absent from Lexicon's table and not preceded by
                    // "named" or "called" after a table noun is typed Person, so an unknown city
                    // or firm comes out as a Person; the service's entity types do not come from a
                    // fixed list.
                    if (Lexicon.EntityTypes.TryGetValue(key, out var type) || Lexicon.EntityTypes.TryGetValue(lower, out type))
                    {
                        AddMention(type, key, name, 0.98);
                    }
                    else if (i >= 2 && IsNamingWord(Words[i - 1]) && Lexicon.EntityTypes.TryGetValue(Words[i - 2].Text.ToLowerInvariant(), out type))
                    {
                        AddMention(type, key, name, 0.9);
                    }
                    else
                    {
                        AddMention("Person", key, name, 0.85);
                    }
                    i = end;
                }
                else if (Lexicon.EntityTypes.TryGetValue(lower, out var type)
                    && !(i + 2 < Words.Count && IsNamingWord(Words[i + 1]) && char.IsUpper(Words[i + 2].Text[0])))
                {
                    AddMention(type, lower, word, 0.98);
                }
            }
        }

        private static bool IsNamePart(Span word) => char.IsUpper(word.Text[0]) && !Lexicon.StopWords.Contains(word.Text.ToLowerInvariant());

        private static bool IsNamingWord(Span word) => word.Text == "named" || word.Text == "called";

        private void AddMention(string type, string key, Span mention, double confidence)
        {
            var entity = _entities.FirstOrDefault(e => e.Type == type && e.Key == key);
            if (entity == null)
            {
                entity = new Entity { Type = type, Key = key, Confidence = confidence };
                _entities.Add(entity);
            }
            entity.Mentions.Add(mention);
        }

        private IEnumerable<object> EntitiesAnswer(JObject options)
        {
            var mostMentions = _entities.Select(e => e.Mentions.Count).DefaultIfEmpty(1).Max();
            return _entities
                .OrderByDescending(e => e.Mentions.Count)
                .Select(e =>
                {
                    var words = WordsOfSentences(e.Mentions);
                    var answer = new Dictionary<string, object>
                    {
                        ["type"] = e.Type,
                        ["text"] = e.Mentions[0].Text,
                        ["relevance"] = Relevance(e.Mentions.Count, mostMentions),
                        ["confidence"] = e.Confidence,
                        ["count"] = e.Mentions.Count,
                    };
                    if ((bool?)options["mentions"] ?? false)
                    {
                        answer["mentions"] = e.Mentions.Select(m => new { text = m.Text, location = new[] { m.Start, m.End }, confidence = e.Confidence });
                    }
                    return AddScores(answer, options, words);
                });
        }

        private Entity EntityAt(int start, int end) =>
            _entities.FirstOrDefault(e => e.Mentions.Any(m => m.Start >= start && m.End <= end));

        #endregion Entities

        #region Relations

        private List<object> Relations()
        {
            var relations = new List<object>();
            foreach (var sentence in Sentences)
            {
                foreach (var (type, pattern, freeTarget) in RelationPhrases)
                {
                    foreach (Match match in pattern.Matches(sentence.Text))
                    {
                        var a = Argument(sentence, match.Groups["a"], false);
                        var b = Argument(sentence, match.Groups["b"], freeTarget);
                        if (a.Entity == null || b.Entity == null)
                        {
                            continue;
                        }
                        relations.Add(new
                        {
                            type,
                            sentence = sentence.Text,
                            score = Math.Round(0.7 + 0.3 * Math.Min(a.Entity.Confidence, b.Entity.Confidence), 3),
                            arguments = new[] { a.Answer, b.Answer },
                        });
                    }
                }
            }
            return relations;
        }

        /// <summary>
        /// The argument is the entity mentioned in the group; a free-text cause that names no
        /// entity stands as an entity of type Event.
        /// </summary>
        private (Entity Entity, object Answer) Argument(Span sentence, Group group, bool freeText)
        {
            var start = sentence.Start + group.Index;
            var end = start + group.Length;
            var entity = EntityAt(start, end);
            var mention = entity?.Mentions.Last(m => m.Start >= start && m.End <= end);
            var text = mention?.Text ?? group.Value;
            if (entity == null && freeText)
            {
                entity = new Entity { Type = "Event", Key = group.Value.Split(' ').Last(), Confidence = 0.8 };
                entity.Mentions.Add(new Span(entity.Key, end - entity.Key.Length, sentence.Index));
            }
            else if (mention != null)
            {
                (start, end) = (mention.Start, mention.End);
            }
            return (entity, new
            {
                text,
                location = new[] { start, end },
                entities = entity == null ? null : new[] { new { type = entity.Type, text = entity.Mentions[0].Text } },
            });
        }

        #endregion Relations

        #region Keywords, categories and concepts

        private IEnumerable<object> Keywords(JObject options)
        {
            var keywords = Words
                .Where(w => !Lexicon.StopWords.Contains(w.Text.ToLowerInvariant()))
                .GroupBy(w => w.Text.ToLowerInvariant())
                .ToList();
            var mostUses = keywords.Select(k => k.Count()).DefaultIfEmpty(1).Max();
            return keywords
                .OrderByDescending(k => k.Count())
                .Select(k =>
                {
                    var words = WordsOfSentences(k);
                    var answer = new Dictionary<string, object>
                    {
                        ["text"] = k.First().Text,
                        ["relevance"] = Relevance(k.Count(), mostUses),
                        ["count"] = k.Count(),
                    };
                    return AddScores(answer, options, words);
                });
        }

        private IEnumerable<object> Categories(bool explanation)
        {
            var hits = Words.Where(w => Lexicon.Categories.ContainsKey(w.Text.ToLowerInvariant()))
                .Select(w => (Label: Lexicon.Categories[w.Text.ToLowerInvariant()], w.Text))
                .Concat(Places().Select(p => (Label: "/travel/tourist destinations", p.Mentions[0].Text)))
                .GroupBy(h => h.Label)
                .ToList();
            var total = hits.Sum(h => h.Count());
            return hits
                .OrderByDescending(h => h.Count())
                .Select(h => new
                {
                    label = h.Key,
                    score = Math.Round(0.5 + 0.49 * h.Count() / total, 3),
                    explanation = explanation ? new { relevant_text = h.Select(t => t.Text).Distinct().Select(t => new { text = t }) } : null,
                });
        }

        private IEnumerable<object> Concepts()
        {
            var concepts = Words.Where(w => Lexicon.Concepts.ContainsKey(w.Text.ToLowerInvariant()))
                .Select(w => Lexicon.Concepts[w.Text.ToLowerInvariant()])
                .Concat(Places().SelectMany(p => p.Mentions.Select(m => m.Text)))
                .GroupBy(c => c)
                .ToList();
            var mostUses = concepts.Select(c => c.Count()).DefaultIfEmpty(1).Max();
            return concepts
                .OrderByDescending(c => c.Count())
                .Select(c => new
                {
                    text = c.Key,
                    relevance = Relevance(c.Count(), mostUses),
                    dbpedia_resource = DbpediaPrefix + c.Key.Replace(' ', '_'),
                });
        }

        private IEnumerable<Entity> Places() => _entities.Where(e => e.Type == "GeopoliticalEntity" || e.Type == "Location");

        #endregion Keywords, categories and concepts

        #region Semantic roles and syntax

        /// <summary>
        /// One role for each sentence with a verb after its first word: the words before the verb
        /// are the subject, the verbs in a row the action, the rest the object.
        /// </summary>
        private IEnumerable<object> SemanticRoles(JObject options)
        {
            foreach (var sentence in Sentences)
            {
                var words = Words.Where(w => w.Index == sentence.Index).ToList();
                // Only words in Lexicon.Verbs, or words longer than four letters ending in "ed",
                // count as verbs, so a sentence whose verb is neither gets no role here; the
                // service parses each sentence.
                var first = words.FindIndex(1, w => VerbOf(w) != null);
                if (first < 0)
                {
                    continue;
                }
                var last = first;
                while (last + 1 < words.Count && VerbOf(words[last + 1]) != null)
                {
                    last++;
                }

                var subject = words.Take(first).ToList();
                var verbs = words.Skip(first).Take(last - first + 1).ToList();
                var target = words.Skip(last + 1).ToList();
                var main = VerbOf(verbs[verbs.Count - 1]).Value;
                var role = new Dictionary<string, object>
                {
                    ["sentence"] = sentence.Text,
                    ["subject"] = RoleText(subject, options, true),
                    ["action"] = new
                    {
                        text = TextOf(verbs),
                        normalized = string.Join(" ", verbs.Select(v => VerbOf(v).Value.Lemma)),
                        verb = new { text = main.Lemma, tense = VerbOf(verbs[0]).Value.Tense },
                    },
                };
                if (target.Count > 0)
                {
                    role["object"] = RoleText(target, options, false);
                }
                yield return role;
            }
        }

        private Dictionary<string, object> RoleText(List<Span> words, JObject options, bool withEntities)
        {
            var part = new Dictionary<string, object> { ["text"] = TextOf(words) };
            var (start, end) = (words[0].Start, words[words.Count - 1].End);
            if (withEntities && ((bool?)options["entities"] ?? false))
            {
                part["entities"] = _entities.Where(e => e.Mentions.Any(m => m.Start >= start && m.End <= end))
                    .Select(e => new { type = e.Type, text = e.Mentions[0].Text });
            }
            if ((bool?)options["keywords"] ?? false)
            {
                part["keywords"] = words.Where(w => !Lexicon.StopWords.Contains(w.Text.ToLowerInvariant())).Select(w => new { text = w.Text });
            }
            return part;
        }

        private object Syntax(JObject options)
        {
            var syntax = new Dictionary<string, object>();
            if ((bool?)options["sentences"] ?? false)
            {
                syntax["sentences"] = Sentences.Select(s => new { text = s.Text, location = new[] { s.Start, s.End } });
            }
            if (options["tokens"] is JObject tokens)
            {
                syntax["tokens"] = Words.Select(w =>
                {
                    var token = new Dictionary<string, object> { ["text"] = w.Text, ["location"] = new[] { w.Start, w.End } };
                    if ((bool?)tokens["part_of_speech"] ?? false)
                    {
                        token["part_of_speech"] = PartOfSpeech(w);
                    }
                    if ((bool?)tokens["lemma"] ?? false)
                    {
                        // The lemma is the verb's lemma or else the word in lower case, so a
                        // plural noun keeps its ending; the service lemmatises every token.
                        token["lemma"] = VerbOf(w)?.Lemma ?? w.Text.ToLowerInvariant();
                    }
                    return token;
                });
            }
            return syntax;
        }

        private static (string Lemma, string Tense)? VerbOf(Span word)
        {
            var lower = word.Text.ToLowerInvariant();
            if (Lexicon.Verbs.TryGetValue(lower, out var verb))
            {
                return verb;
            }
            return lower.Length > 4 && lower.EndsWith("ed") ? (lower.Substring(0, lower.Length - 2), "past") : ((string, string)?)null;
        }

        private static string PartOfSpeech(Span word)
        {
            var lower = word.Text.ToLowerInvariant();
            if (Lexicon.WriterWords.Contains(lower) || new[] { "he", "she", "it", "we", "they", "you", "him", "her", "us", "them" }.Contains(lower))
            {
                return "PRON";
            }
            if (VerbOf(word) != null)
            {
                return "VERB";
            }
            if (lower == "a" || lower == "an" || lower == "the")
            {
                return "DET";
            }
            if (new[] { "of", "in", "on", "at", "to", "for", "with", "from", "by" }.Contains(lower))
            {
                return "ADP";
            }
            // Any capitalised word that is not a pronoun, verb, determiner or preposition is PROPN
            // here, sentence openers included; the service tags from a parse and also uses other
            // Universal POS tags such as ADJ and ADV.
            return char.IsUpper(word.Text[0]) ? "PROPN" : Lexicon.StopWords.Contains(lower) ? "PART" : "NOUN";
        }

        #endregion Semantic roles and syntax

        #region Scores

        /// <summary>
        /// Each emotion's share of the emotion words, softened so that a text without any gives
        /// 0.2 to each.
        /// </summary>
        private static Dictionary<string, double> EmotionOf(IEnumerable<Span> words)
        {
            var hits = EmotionsOf(words);
            return Lexicon.EmotionNames.ToDictionary(e => e, e => Math.Round((hits.Count(h => h == e) + 0.05) / (hits.Count + 0.25), 3));
        }

        /// <summary>
        /// Joy words count as positive and the other emotion words as negative.
        /// </summary>
        private static object SentimentOf(IEnumerable<Span> words)
        {
            var hits = EmotionsOf(words);
            var positive = hits.Count(h => h == "joy");
            var score = Math.Round((positive - (hits.Count - positive)) / (hits.Count + 1.0), 3);
            return new { score, label = score > 0.05 ? "positive" : score < -0.05 ? "negative" : "neutral" };
        }

        /// <summary>
        /// The emotion of each emotion word among the words.
        /// </summary>
        private static List<string> EmotionsOf(IEnumerable<Span> words) =>
            words.Select(w => Lexicon.Emotions.TryGetValue(w.Text.ToLowerInvariant(), out var e) ? e : null).Where(e => e != null).ToList();

        /// <summary>
        /// Adds the emotion and the sentiment of the words, where the options ask for them.
        /// </summary>
        private static Dictionary<string, object> AddScores(Dictionary<string, object> answer, JObject options, IEnumerable<Span> words)
        {
            if ((bool?)options["emotion"] ?? false)
            {
                answer["emotion"] = EmotionOf(words);
            }
            if ((bool?)options["sentiment"] ?? false)
            {
                answer["sentiment"] = SentimentOf(words);
            }
            return answer;
        }

        private static double Relevance(int count, int most) => Math.Round(0.4 + 0.6 * count / most, 3);

        private IEnumerable<Span> WordsOfSentences(IEnumerable<Span> spans)
        {
            var sentences = spans.Select(s => s.Index).ToHashSet();
            return Words.Where(w => sentences.Contains(w.Index));
        }

        private string TextOf(List<Span> words) => _text.Substring(words[0].Start, words[words.Count - 1].End - words[0].Start);

        #endregion Scores

        /// <summary>
        /// A piece of the text: its characters from Start to End, and the sentence it is in.
        /// </summary>
        public class Span
        {
            public Span(string text, int start, int index)
            {
                Text = text;
                Start = start;
                Index = index;
            }

            public string Text { get; }
            public int Start { get; }
            public int End => Start + Text.Length;
            public int Index { get; }
        }

        private class Entity
        {
            public string Type { get; set; }
            public string Key { get; set; }
            public double Confidence { get; set; }
            public List<Span> Mentions { get; } = new List<Span>();
        }
    }
}
