/*
 * Covers three engine jobs: storing a ClientSession as JSON and reading it back, fetching a
 * concept's article over HTTP, and merging what is known about a person across notes. The first
 * test must run Analyze and then DetectEntitiesAndAssertions, in that order, before serialising.
 * The second serves its own answers from an HttpListener. The third works only on objects held in
 * memory.
 */
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Evrovel.CognitiveEngine;
using Evrovel.CognitiveEngine.Assertions;
using Evrovel.CognitiveEngine.Entities;
using Evrovel.CognitiveEngine.RawData;
using Newtonsoft.Json;
using Xunit;

namespace Evrovel.Tests
{
    public class EngineJobsTests
    {
        [Fact]
        public void ASessionIsStoredAndReloadedWithItsRawData()
        {
            WatsonServiceHost.PointEngineAtStandIn();
            var engine = new CognitiveAnalysisEngine(new RecordingLogger());
            var session = engine.Analyze("I am married to Anna. Anna loves Paris and we are happy.", categories: true, concepts: true,
                emotion: true, entities: true, keywords: true, relations: true, semanticRoles: true, sentiment: true);
            // These fields are set by hand because Analyze fills only the raw results, and they
            // must survive the JSON round trip as well.
            session.JournalEntryID = "entry-1";
            session.Title = "Monday";
            session.Notes = "I am married to Anna.";
            session.Timestamp = new DateTime(2026, 12, 13, 9, 30, 0);
            session.Duration = TimeSpan.FromSeconds(42);
            // Runs before serialising so that relation arguments carry linked entities, which the
            // reloaded Arguments[i].Entities[0] check reads; the reloaded MentionedEntities is
            // still expected to be empty.
            engine.DetectEntitiesAndAssertions(session);
            var json = JsonConvert.SerializeObject(session);

            var reloaded = JsonConvert.DeserializeObject<ClientSession>(json);

            // Serialising the reloaded session must give identical text, so one round trip may
            // neither lose nor change any field.
            Assert.Equal(json, JsonConvert.SerializeObject(reloaded));
            Assert.Empty(reloaded.MentionedEntities);
            Assert.Equal(new DateTime(2026, 12, 13, 9, 30, 0), reloaded.Timestamp);
            Assert.Equal(session.Joy, reloaded.Joy);
            Assert.Equal(new[] { "I", "Anna" }, reloaded.Relations.Single().Arguments.Select(a => a.Entities[0].Text));
            Assert.Equal(2, reloaded.Entities.Single(e => e.Text == "Anna").Mentions.Length);
            Assert.Contains(reloaded.SemanticRoles, s => s.SubjectEntity == "Anna" && s.TargetFirstKeyword == "Paris");
        }

        [Fact]
        public async Task AConceptFetchesItsArticleOrNull()
        {
            var port = WatsonServiceHost.FreePort();
            using var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            // Answers requests on a background task while the listener runs. Only the path
            // /resource/Paris gets 200 with a sentence as its body; every other path gets 404 with
            // the body "missing".
            _ = Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    var context = await listener.GetContextAsync();
                    var found = context.Request.Url.AbsolutePath == "/resource/Paris";
                    context.Response.StatusCode = found ? 200 : 404;
                    var body = Encoding.UTF8.GetBytes(found ? "Paris is the capital of France." : "missing");
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            });

            var paris = new Concept { Dbpedia = $"http://127.0.0.1:{port}/resource/Paris" };
            var nowhere = new Concept { Dbpedia = $"http://127.0.0.1:{port}/resource/Nowhere" };

            Assert.Equal("Paris is the capital of France.", await paris.GetOnlineArticle());
            // A 404 answer must give null rather than the body "missing".
            Assert.Null(await nowhere.GetOnlineArticle());
        }

        [Fact]
        public void AnEntityMergesAcrossNotes()
        {
            // The kept Anna record already holds a married assertion and one emotion entry with
            // joy 80. The older record merged into it has a blank name, a child assertion and a
            // sadness entry.
            var notes = new ClientNotes();
            var kept = new KnownPerson { Name = "Anna", LastMention = new DateTime(2026, 12, 1) };
            kept.AddAssertion(new MarriedRelation());
            kept.Update(new RawEntity { Joy = 80 }, new DateTime(2026, 12, 1));
            notes.ImportantEntities.Add(kept);
            notes.ImportantEntities.Add(new Myself());

            var older = new KnownPerson { Name = " ", LastMention = new DateTime(2026, 11, 1) };
            older.AddAssertion(new ChildRelation());
            older.Update(new RawEntity { Sadness = 60 }, new DateTime(2026, 11, 1));
            // Merging the older record keeps the kept name and the later LastMention. The older
            // emotional history is appended, so joy reads 80 then 0. The older assertions follow
            // the kept ones.
            notes.ImportantEntities[0].Update(older);
            // A Myself entry keeps the name "Me" even when it is updated with a record named
            // otherwise.
            notes.ImportantEntities[1].Update(new KnownPerson { Name = "Anne" });

            Assert.Equal("Anna", kept.Name);
            Assert.Equal(new DateTime(2026, 12, 1), kept.LastMention);
            Assert.Equal(new[] { 80, 0 }, kept.EmotionalHistory.Select(h => h.Joy));
            Assert.Equal(new[] { typeof(MarriedRelation), typeof(ChildRelation) }, kept.Assertions.Select(a => a.GetType()));
            Assert.Equal("Me", notes.ImportantEntities[1].Name);

            // A record with a later LastMention and a non-blank name replaces both the name and
            // the date.
            kept.Update(new KnownPerson { Name = "Anna Smith", LastMention = new DateTime(2026, 12, 24) });
            Assert.Equal("Anna Smith", kept.Name);
            Assert.Equal(new DateTime(2026, 12, 24), kept.LastMention);
        }
    }
}
