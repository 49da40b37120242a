/*
 * Sends text to the Watson Natural Language Understanding service and returns its raw analysis.
 * The constructor builds one authenticated client, with the auth and service URLs taken from
 * environment variables. Analyze then cleans the text, turns its boolean flags into a Features
 * request, and calls the service synchronously. Callers get three kinds of result: a populated
 * result, an empty AnalysisResults when no feature was requested or the service answers 422, and
 * null for any other failure.
 */
using Evrovel.CognitiveEngine.RawData;
using Newtonsoft.Json;
using System;
using IBM.Watson.NaturalLanguageUnderstanding.v1;
using IBM.Watson.NaturalLanguageUnderstanding.v1.Model;
using IBM.Cloud.SDK.Core.Http.Exceptions;
using System.Collections.Generic;
using IBM.Cloud.SDK.Core.Authentication.Iam;

namespace Evrovel.CognitiveEngine
{
    internal class WatsonEngine
    {
        /// <summary>
        /// Status the service returns for text it cannot process; Analyze treats it as an empty
        /// result rather than a failure.
        /// </summary>
        private const int UnprocessableEntityStatusCode = 422;

        private readonly NaturalLanguageUnderstandingService _watsonNlu;

        public WatsonEngine()
        {
            // The auth URL comes only from the environment; if the variable is unset, null is
            // passed to the authenticator.
            var authenticator = new IamAuthenticator("YOUR_IBM_CLOUD_API_KEY", Environment.GetEnvironmentVariable("NATURAL_LANGUAGE_UNDERSTANDING_AUTH_URL"));
            _watsonNlu = new NaturalLanguageUnderstandingService("2020-08-01", authenticator);
            _watsonNlu.SetServiceUrl(Environment.GetEnvironmentVariable("NATURAL_LANGUAGE_UNDERSTANDING_URL") ?? "https://api.eu-gb.natural-language-understanding.watson.cloud.ibm.com");
            // Set once here, on the shared client, before any Analyze call.
            _watsonNlu.WithHeader("X-Watson-Learning-Opt-Out", "true");
        }

        /// <summary>
        /// Each flag adds one feature to the request. The target lists are used only when their
        /// feature's flag is also true.
        /// </summary>
        public AnalysisResults Analyze(string text,
            bool categories = false,
            bool concepts = false,
            bool emotion = false,
            bool entities = false,
            bool keywords = false,
            bool relations = false,
            bool semanticRoles = false,
            bool sentiment = false,
            bool syntax = false,
            List<string> emotionTargets = null,
            List<string> sentimentTargets = null)
        {
            // Strips only leading and trailing '\n', then '\r'. For example, "abc\r\n" becomes
            // "abc", but "abc\n\r" becomes "abc\n". Spaces and tabs are kept, and null stays null.
            text = text?.Trim('\n')?.Trim('\r');
            // Null or blank text throws before any logging or service call.
            if (string.IsNullOrWhiteSpace(text))
            {
                throw new ArgumentException("Text cannot be null or whitespace", nameof(text));
            }

            var noFeaturesRequested = true;

            var features = new Features();

            if (categories)
            {
                Logger.LogInfo("Analysis will include categories", nameof(Analyze));
                // Explanation is requested because the Category constructor reads
                // Explanation.RelevantText from each result.
                features.Categories = new CategoriesOptions { Explanation = true, Limit = 3 };
                noFeaturesRequested = false;
            }

            if (concepts)
            {
                Logger.LogInfo("Analysis will include concepts", nameof(Analyze));
                features.Concepts = new ConceptsOptions { Limit = 50 };
                noFeaturesRequested = false;
            }

            if (emotion)
            {
                Logger.LogInfo("Analysis will include emotion", nameof(Analyze));
                features.Emotion = new EmotionOptions
                {
                    Document = true
                };
                // A null or empty list leaves only the document-level emotion.
                if (emotionTargets?.Count > 0)
                {
                    features.Emotion.Targets = emotionTargets;
                }
                noFeaturesRequested = false;
            }

            if (entities)
            {
                Logger.LogInfo("Analysis will include entities", nameof(Analyze));
                // Mentions, sentiment and emotion are requested because the RawEntity constructor
                // dereferences all three.
                features.Entities = new EntitiesOptions
                {
                    Limit = 50,
                    Mentions = true,
                    Sentiment = true,
                    Emotion = true
                };
                noFeaturesRequested = false;
            }

            if (keywords)
            {
                Logger.LogInfo("Analysis will include keywords", nameof(Analyze));
                // The Keyword constructor reads Emotion and Sentiment, so both are requested here.
                features.Keywords = new KeywordsOptions
                {
                    Limit = 50,
                    Sentiment = true,
                    Emotion = true
                };
                noFeaturesRequested = false;
            }

            if (relations)
            {
                Logger.LogInfo("Analysis will include relations", nameof(Analyze));
                features.Relations = new RelationsOptions();
                noFeaturesRequested = false;
            }

            if (semanticRoles)
            {
                Logger.LogInfo("Analysis will include semantics", nameof(Analyze));
                features.SemanticRoles = new SemanticRolesOptions
                {
                    Limit = 50,
                    Keywords = true,
                    Entities = true
                };
                noFeaturesRequested = false;
            }

            if (sentiment)
            {
                Logger.LogInfo("Analysis will include sentiment", nameof(Analyze));
                features.Sentiment = new SentimentOptions { Document = true };
                if (sentimentTargets?.Count > 0)
                {
                    features.Sentiment.Targets = sentimentTargets;
                }
                noFeaturesRequested = false;
            }

            if (syntax)
            {
                Logger.LogInfo("Analysis will include syntax", nameof(Analyze));
                features.Syntax = new SyntaxOptions
                {
                    Sentences = true,
                    Tokens = new SyntaxOptionsTokens { Lemma = true, PartOfSpeech = true }
                };
                noFeaturesRequested = false;
            }

            // Returns without a network call; callers cannot tell this empty result from a 422
            // one.
            if (noFeaturesRequested)
            {
                Logger.LogWarning("Analysis did not request any features", nameof(Analyze));
                return new AnalysisResults();
            }

            try
            {
                Logger.LogInfo("Starting Watson analysis", nameof(Analyze));

                // The response also carries the analyzed text, because returnAnalyzedText is set.
                var results = _watsonNlu.Analyze(
                    features: features,
                    text: text,
                    returnAnalyzedText: true);

                Logger.LogInfo("Watson analysis complete", nameof(Analyze));
                return results.Result;
            }
            catch (Exception ex)
            {

                // Only the inner exception is inspected. A 422 found there maps to an empty
                // result, and everything else falls through to logging.
                if (ex.InnerException is ServiceResponseException watsonException)
                {
                    if ((int?)watsonException.ResponseMessage?.StatusCode == UnprocessableEntityStatusCode)
                    {
                        // too small to analyze
                        return new AnalysisResults();
                    }
                }
                // The log message includes the full input text. The null return marks a failure,
                // as distinct from the empty result.
                Logger.LogException(ex, $"Exception occurred while analyzing text: {text}", nameof(Analyze));
                return null;
            }
        }
    }
}
