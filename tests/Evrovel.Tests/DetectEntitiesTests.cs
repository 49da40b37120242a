/*
 * Tests how CognitiveAnalysisEngine.DetectEntitiesAndAssertions turns a session's raw entities and
 * relations into MentionedEntities. Each of these carries assertions with titles and citing
 * sentences. The first test runs real text through Analyze after
 * WatsonServiceHost.PointEngineAtStandIn, passes the session through JSON and checks the whole
 * result. The second builds sessions by hand, each pinning one rule.
 */
using System.Linq;
using Evrovel.CognitiveEngine;
using Evrovel.CognitiveEngine.Assertions;
using Evrovel.CognitiveEngine.Entities;
using Evrovel.CognitiveEngine.RawData;
using Newtonsoft.Json;
using Xunit;

namespace Evrovel.Tests
{
    public class DetectEntitiesTests
    {
        /// <summary>
        /// The sorted titles of the one entity with that name. Single throws if the name is missing
        /// or belongs to more than one entity.
        /// </summary>
        private static string[] Titles(ClientSession session, string name) =>
            session.MentionedEntities.Single(e => e.Name == name).Assertions.Select(a => a.Title).OrderBy(t => t).ToArray();

        [Fact]
        public void ASessionReadBackFromJsonGetsItsEntitiesAndAssertions()
        {
            WatsonServiceHost.PointEngineAtStandIn();
            var engine = new CognitiveAnalysisEngine(new RecordingLogger());
            var analysed = engine.Analyze("I am married to Anna. Anna is the mother of Tom. Tom has a dog named Rex. Tom owns a Toyota. " +
                "I live in Paris. Tom died of cancer. Anna has diabetes. Anna died of an accident. Tom was arrested.", entities: true, relations: true);
            // Serializing and reading back means detection runs on a session rebuilt from JSON,
            // which keeps only the fields that serialize.
            var session = JsonConvert.DeserializeObject<ClientSession>(JsonConvert.SerializeObject(analysed));

            engine.DetectEntitiesAndAssertions(session);

            // The Myself entity, named Me, comes first, ahead of entities named earlier in the
            // text.
            Assert.IsType<Myself>(session.MentionedEntities[0]);
            Assert.Equal(new[] { "Anna(KnownPerson)", "cancer(KnownHealthCondition)", "diabetes(KnownHealthCondition)", "Me(Myself)",
                "Paris(KnownLocation)", "Rex(KnownAnimal)", "Tom(KnownPerson)", "Toyota(KnownVehicle)" },
                session.MentionedEntities.Select(e => e.ToString()).OrderBy(n => n));
            Assert.Equal(new[] { "I am married to Anna", "I have lived in Paris" }, Titles(session, "Me"));
            Assert.Equal(new[] { "Being dead was discussed, reason: an accident", "I am married to Me",
                "I have a health condition called diabetes", "Tom is my Child" }, Titles(session, "Anna"));
            // A cause that is a known health condition reads "due to cancer" and also adds the
            // condition to Tom. A cause with no such entity reads "reason: an accident".
            Assert.Equal(new[] { "Anna is my Parent", "Being dead was discussed, due to cancer", "I have a health condition called cancer",
                "I have a pet Rex", "I have a Toyota", "I was arrested" }, Titles(session, "Tom"));
            Assert.Equal(new[] { "I am owned by Tom" }, Titles(session, "Toyota"));
            Assert.All(session.MentionedEntities.SelectMany(e => e.Assertions), a => Assert.NotEmpty(a.Citings));
            var married = session.MentionedEntities[0].Assertions.OfType<MarriedRelation>().Single();
            // A citing is the whole sentence, full stop included.
            Assert.Equal(new[] { "I am married to Anna." }, married.Citings);
        }

        private static RawEntity Entity(string type, string text, int confidence = 90) =>
            new RawEntity { EntityType = type, Text = text, Confidence = confidence };

        private static Relation Relation(string actionType, string source, string sourceType, string target, string targetType,
            int confidence = 90, string sourceEntity = null) => new Relation
            {
                ActionType = actionType,
                Confidence = confidence,
                Sentence = $"{source} {actionType} {target}",
                Arguments = new[]
                {
                    new RelationshipArgument { Text = source, Entities = new[] { new RelationshipEntity { Text = sourceEntity ?? source, EntityType = sourceType } } },
                    new RelationshipArgument { Text = target, Entities = new[] { new RelationshipEntity { Text = target, EntityType = targetType } } },
                },
            };

        private static ClientSession Detect(RawEntity[] entities, params Relation[] relations)
        {
            var session = new ClientSession { Entities = entities, Relations = relations };
            new CognitiveAnalysisEngine(new RecordingLogger()).DetectEntitiesAndAssertions(session);
            return session;
        }

        [Fact]
        public void TheRulesThatEntitiesAndAssertionsRestOn()
        {
            // Under the threshold, neither entities nor relations count.
            var weak = Detect(new[] { Entity("Person", "Sam", 30) }, Relation("spouseOf", "I", "Person", "Kim", "Person", confidence: 30));
            // Even with nothing above the threshold, Me is still created, and it has no
            // assertions.
            Assert.Equal(new[] { "Me" }, weak.MentionedEntities.Select(e => e.Name));
            Assert.Empty(weak.MentionedEntities[0].Assertions);

            // Invalid names are dropped, and the argument text names the entity instead.
            var pronouns = Detect(new[] { Entity("Person", "you") }, Relation("spouseOf", "Anna", "Person", "I", "Person", sourceEntity: "she"));
            // "you" as an entity and "she" as the source entity are dropped. The source then takes
            // its argument text, Anna, as a person, while "I" maps to Me.
            Assert.Equal(new[] { "Me", "Anna" }, pronouns.MentionedEntities.Select(e => e.Name));

            // A repeated relation adds a citing; an assertion without a target takes it later.
            var married = Detect(new[] { Entity("Person", "Anna") },
                Relation("spouseOf", "I", "Person", "her", "Person"),
                Relation("spouseOf", "I", "Person", "Anna", "Person"),
                Relation("spouseOf", "I", "Person", "Anna", "Person"));
            // The first relation points at "her", which names no entity, so the marriage has no
            // target until an "Anna" relation supplies one. All three relations then count as
            // citings of that one assertion.
            var marriage = Assert.Single(married.MentionedEntities[0].Assertions.OfType<MarriedRelation>());
            Assert.Equal("I am married to Anna", marriage.Title);
            Assert.Equal(3, marriage.Citings.Length);

            // The same name with two types stays two entities.
            var jordan = Detect(new[] { Entity("Person", "Jordan"), Entity("GeopoliticalEntity", "Jordan") },
                Relation("residesIn", "Jordan", "Person", "Jordan", "GeopoliticalEntity"));
            // Entities are kept apart by name and type, so the person Jordan lives in the location
            // Jordan. Indexes 1 and 2 follow the input order after Me.
            Assert.Equal(new[] { "Me(Myself)", "Jordan(KnownPerson)", "Jordan(KnownLocation)" }, jordan.MentionedEntities.Select(e => e.ToString()));
            var lived = Assert.Single(jordan.MentionedEntities[1].Assertions.OfType<HasLived>());
            Assert.Same(jordan.MentionedEntities[2], lived.Target);

            // A cause of death in free text names no entity; the death is still recorded.
            var fall = Relation("diedOf", "Sam", "Person", "a fall", null);
            fall.Arguments[1].Entities = new RelationshipEntity[0];
            // The target has a null type and no entities, yet diedOf still gives Sam, at index 1
            // after Me, one assertion, with the argument text as its reason.
            var fell = Detect(new[] { Entity("Person", "Sam") }, fall);
            Assert.Equal("Being dead was discussed, reason: a fall", Assert.Single(fell.MentionedEntities[1].Assertions).Title);
        }
    }
}
