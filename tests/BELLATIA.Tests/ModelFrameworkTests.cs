/*
 * Tests the model framework without WPF. The areas are node trees in a TModel, the type-indexed
 * collection, associations between objects with multiplicities, observable values and references,
 * window contexts with entities, contents and message delivery, and add-on attach/detach rules.
 * Nested helper types give minimal subclasses and probes. TPerson and TCar carry association
 * attributes that CreateAssociationModel reads into a TAssociationModel. TDocument's config
 * attribute names TDocumentContent as its content type. Each test builds its own model or context
 * and shares no state with the others.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using nsBELLATIA.nsFramework.ns20.nsAddOnFramework;
using nsBELLATIA.nsFramework.ns20.nsModelFramework.nsModel;
using nsBELLATIA.nsFramework.ns35.nsAddOnFramework;
using nsBELLATIA.nsFramework.ns35.nsModelFramework;
using nsBELLATIA.nsFramework.ns35.nsModelFramework.nsMetaDescription;
using nsBELLATIA.nsFramework.ns35.nsModelFramework.nsMetaDescription.nsAssociationAttributes;
using nsBELLATIA.nsFramework.ns35.nsModelFramework.nsModel;
using nsBELLATIA.nsFramework.ns35.nsModelFramework.nsReferenceTypes;
using nsBELLATIA.nsFramework.ns35.nsWindowManagement.nsAttributes;
using nsBELLATIA.nsFramework.ns35.nsWindowManagement.nsBase;
using Xunit;

namespace nsBELLATIA.nsTests
{
    // Jobs N12-N15 and N18 (what runs without WPF) of the Framework 3.5 model framework, window management and add-ons.
    public class ModelFrameworkTests
    {
        #region helpers

        /// <summary>
        /// Adds nothing to TNode; it exists so the type-filtered child queries have a distinct type
        /// to match.
        /// </summary>
        public class TPartNode : TNode
        {
            public TPartNode(IModel AIModel, INode AIParent) : base(AIModel, AIParent) { }
        }

        /// <summary>
        /// TCircle reaches IShape only through TShape, which lets the lookups by base class and by
        /// interface be checked.
        /// </summary>
        public interface IShape { }
        public class TShape : IShape { }
        public class TCircle : TShape { }

        /// <summary>
        /// The tests show the numbers as bounds on "Cars": 0 to 2 cars per person.
        /// </summary>
        [TAssociationKnForward("Cars", typeof(TCar), 0, 2)]
        public class TPerson { }

        /// <summary>
        /// Exactly one owner per car; a car with no owner makes the association invalid.
        /// </summary>
        [TAssociationKnBackward("Owner", typeof(TPerson), 1, 1)]
        public class TCar { }

        /// <summary>
        /// Pairs a target object with its own association collection, built with this extender as
        /// owner. References are added between extenders, while GetReferences returns their
        /// targets.
        /// </summary>
        private class TExtender : IAssociationExtender
        {
            public TExtender(TAssociationModel AIModel, object AITarget)
            {
                Target = AITarget;
                Collection = new TAssociationCollection(AIModel, this);
            }
            public TAssociationCollection Collection { get; private set; }
            public Guid ID { get; } = Guid.NewGuid();
            public object Target { get; private set; }
        }

        /// <summary>
        /// Reads every TAssociationKnAttribute on TPerson and TCar, including inherited ones, and
        /// registers the association each one creates.
        /// </summary>
        private static TAssociationModel CreateAssociationModel()
        {
            TAssociationModel model = new TAssociationModel();
            foreach (Type type in new[] { typeof(TPerson), typeof(TCar) })
            {
                foreach (TAssociationKnAttribute attribute in type.GetCustomAttributes(typeof(TAssociationKnAttribute), true))
                    model.RegisterAssociation(attribute.Create(model, type));
            }
            return model;
        }

        /// <summary>
        /// The content type is named by an assembly-qualified string, using '+' for the nested
        /// class.
        /// </summary>
        [TWindowContentConfig("nsBELLATIA.nsTests.ModelFrameworkTests+TDocumentContent, BELLATIA.Tests")]
        public class TDocument { }

        public class TMessageA : TWindowContentMessage { public TMessageA(object AISource) : base(AISource) { } }

        /// <summary>
        /// Registers TMessageA as accepted and records whatever reaches DispatchMessage, so the
        /// test can see which messages were delivered.
        /// </summary>
        public class TDocumentContent : TWindowContent<TDocument>
        {
            public readonly List<TWindowContentMessage> Received = new List<TWindowContentMessage>();
            public TDocumentContent(TDocument AIContent, string AITitle, TWindowEntityBase AIEntity) : base(AIContent, AITitle, AIEntity)
            {
                AcceptMessageTypes.Add(typeof(TMessageA));
            }
            protected override void DispatchMessage(TWindowContentMessage AIMessage) { Received.Add(AIMessage); }
        }

        public class TDocumentEntity : TWindowEntity<TDocument>
        {
            public TDocumentEntity(TDocument AIEntity, string AIInstanceName, TWindowContext AIWindowContext) : base(AIEntity, AIInstanceName, AIWindowContext) { }
            /// <summary>
            /// Exposes the protected CreateContent so the test can open content for an object.
            /// </summary>
            public TWindowContent Open(object AIContentObject) { return CreateContent(AIContentObject); }
        }

        /// <summary>
        /// Counts the OnAttach/OnDetach hooks and exposes the protected Host, which throws while
        /// detached.
        /// </summary>
        private class TCountingAddOn : TAddOnBase
        {
            public int Attached, Detached;
            protected override void OnAttach() { Attached++; }
            protected override void OnDetach() { Detached++; }
            public IAddOnHost CurrentHost { get { return Host; } }
        }

        /// <summary>
        /// A host that does nothing; the add-on test only needs a non-null host to attach to.
        /// </summary>
        private class TAddOnHost : IAddOnHost
        {
            public void RegisterAddOn(IAddOn AIAddOn) { }
            public void UnregisterAddOn(IAddOn AIAddOn) { }
            public T GetAddOn<T>() where T : class, IAddOn { return null; }
        }

        #endregion

        #region N12 object model

        [Fact]
        public void N12_ModelAndNodes_AddFindRemoveWithEvents()
        {
            TModel model = new TModel("Test", new Version(1, 0));
            TNode root = new TNode(model, null);
            List<Tuple<object, TNodeEventType, INode>> events = new List<Tuple<object, TNodeEventType, INode>>();
            model.NodeAdded += (s, e) => events.Add(Tuple.Create(s, e.EventType, e.Node));
            model.NodeRemoved += (s, e) => events.Add(Tuple.Create(s, e.EventType, e.Node));
            root.NodeAdded += (s, e) => events.Add(Tuple.Create(s, e.EventType, e.Node));

            // The model raises Added for both nodes. Root's own NodeAdded fires only for its
            // child, after the model's event.
            model.AddNode(root);
            TPartNode part = new TPartNode(model, root);
            root.AddNode(part);

            // model.GetChilds returns every node in the model (root and part), while
            // root.GetChilds returns only direct children.
            Assert.Equal(2, model.GetChilds().Length);
            Assert.Same(part, Assert.Single(model.GetChildsByType(typeof(TPartNode))));
            Assert.Equal(2, model.GetChildsGeneric<TNode>().Length);
            Assert.Same(part, Assert.Single(root.GetChilds<TPartNode>()));
            Assert.Same(part, Assert.Single(root.GetChilds<TPartNode>(typeof(TPartNode))));
            Assert.Same(root, part.Parent);

            root.RemoveNode(part);
            Assert.Empty(root.GetChilds());
            Assert.Same(root, Assert.Single(model.GetChilds()));
            // Removal raises only the model's NodeRemoved, since no NodeRemoved handler is
            // attached on root.
            Assert.Equal(new[] { Tuple.Create<object, TNodeEventType, INode>(model, TNodeEventType.Added, root), Tuple.Create<object, TNodeEventType, INode>(model, TNodeEventType.Added, part),
                Tuple.Create<object, TNodeEventType, INode>(root, TNodeEventType.Added, part), Tuple.Create<object, TNodeEventType, INode>(model, TNodeEventType.Removed, part) }, events);
        }

        [Fact]
        public void N12_ModelAndNodes_RefuseForeignSelfAndDuplicate()
        {
            TModel model = new TModel("Test", new Version(1, 0));
            TModel other = new TModel("Test", new Version(1, 0));
            TNode root = new TNode(model, null);
            TNode child = new TNode(model, root);

            // A node that belongs to another model, adding a node to itself, and adding the same
            // child twice all throw InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => model.AddNode(new TNode(other, null)));
            Assert.Throws<InvalidOperationException>(() => root.AddNode(root));
            root.AddNode(child);
            Assert.Throws<InvalidOperationException>(() => root.AddNode(child));
            // a node that is already in the model can't become the child of a second node
            Assert.Throws<InvalidOperationException>(() => new TNode(model, null).AddNode(child));
            Assert.NotEqual(Guid.Empty, model.ID);
            // An empty model name is refused with ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => new TModel("", new Version(1, 0)));
        }

        [Fact]
        public void N12_StackedByTypeCollection_LooksUpClassChainAndInterfaces()
        {
            TStackedByTypeCollection<object> collection = new TStackedByTypeCollection<object>();
            TCircle circle = new TCircle();
            TShape shape = new TShape();
            collection.Add(circle);
            collection.Add(shape);
            // Adding circle a second time doesn't add it again, so Count stays 2.
            collection.Add(circle);

            Assert.Equal(2, collection.Count);
            // A base class lookup returns subclass instances too, in insertion order: circle, then
            // shape.
            Assert.Equal(new object[] { circle, shape }, collection.GetElementsByType(typeof(TShape)));
            Assert.Equal(new IShape[] { circle, shape }, collection.GetElementsGeneric<IShape>());
            Assert.Same(circle, Assert.Single(collection.GetElementsGeneric<TCircle>()));
            Assert.Empty(collection.GetElementsByType(typeof(string)));
            // the generic lookup with a type wants exactly that type
            Assert.Throws<ArgumentException>(() => collection.GetElementsByTypeGeneric<TShape>(typeof(TCircle)));

            // After removing circle, only shape still matches IShape.
            collection.Remove(circle);
            Assert.False(collection.Contains(circle));
            Assert.Same(shape, Assert.Single(collection.GetElementsGeneric<IShape>()));
        }

        #endregion

        #region N13 associations

        [Fact]
        public void N13_Associations_BiDirectionalReferencesAndMultiplicity()
        {
            TAssociationModel model = CreateAssociationModel();
            // The association whose source is TPerson is the forward one, from TPerson's
            // attribute.
            Assert.True(Assert.Single(model.SearchAssociationsBySourceType(typeof(TPerson))).IsForward);

            TExtender person = new TExtender(model, new TPerson());
            TExtender car = new TExtender(model, new TCar());
            TAssociationManager manager = new TAssociationManager();
            manager.AddCollection(person.Collection);
            manager.AddCollection(car.Collection);
            // Before any reference exists, the car's "Owner" end is below its minimum of 1 and is
            // reported invalid; the person's "Cars" allows 0.
            Assert.Equal("Owner", Assert.Single(manager.SearchInvaildAssociations()).Node.Name);

            // One call sets both ends: the forward name on the person and the back name on the
            // car.
            person.Collection.AddReferenceBiDi("Cars", car, "Owner");
            Assert.Same(car.Target, Assert.Single(person.Collection.GetReferences<TCar>("Cars")));
            Assert.Same(person.Target, Assert.Single(car.Collection.GetReferences<TPerson>("Owner")));
            Assert.Empty(manager.SearchInvaildAssociations());

            person.Collection.RemoveReferenceBiDi("Cars", car, "Owner");
            Assert.Empty(person.Collection.GetReferences<TCar>("Cars"));
            Assert.Empty(car.Collection.GetReferences<TPerson>("Owner"));
        }

        [Fact]
        public void N13_Associations_RefuseDuplicatesBackwardStartsAndUnknownNames()
        {
            TAssociationModel model = CreateAssociationModel();
            TExtender person = new TExtender(model, new TPerson());
            TExtender car = new TExtender(model, new TCar());
            TAssociationManager manager = new TAssociationManager();
            manager.AddCollection(person.Collection);

            person.Collection.AddReferenceBiDi("Cars", car, "Owner");
            // A duplicate reference, a bidirectional add started from the backward end, and adding
            // the same collection to the manager twice all throw InvalidOperationException; an
            // unknown association name throws KeyNotFoundException.
            Assert.Throws<InvalidOperationException>(() => person.Collection.AddReferenceBiDi("Cars", car, "Owner"));
            Assert.Throws<InvalidOperationException>(() => car.Collection.AddReferenceBiDi("Owner", person, "Cars"));
            Assert.Throws<KeyNotFoundException>(() => person.Collection.AddReferenceBiDi("Bikes", car, "Owner"));
            Assert.Throws<InvalidOperationException>(() => manager.AddCollection(person.Collection));

            // more references than the maximum of 2 make the association invalid
            person.Collection.AddReferenceBiDi("Cars", new TExtender(model, new TCar()), "Owner");
            // Two cars is still within the maximum. Only the person's collection is in the
            // manager, so the new cars' missing owners aren't checked.
            Assert.Empty(manager.SearchInvaildAssociations());
            person.Collection.AddReferenceBiDi("Cars", new TExtender(model, new TCar()), "Owner");
            Assert.Equal("Cars", Assert.Single(manager.SearchInvaildAssociations()).Node.Name);
        }

        #endregion

        #region N14 observable values

        [Fact]
        public void N14_Values_CallbacksAndPropertyChanged()
        {
            TValueGeneric<int> value = new TValueGeneric<int>(new TValueDescription("Len", "Länge", "mm"), 0, 100, 5);
            List<string> changes = new List<string>();
            object after = null;
            value.PropertyChanged += (s, e) => changes.Add(e.PropertyName);
            // The before-callback sees the incoming value and its result is stored: 21 becomes 42.
            // The after-callback receives the stored 42.
            value.BeforeSetValueCallback = (s, v) => (int)v * 2;
            value.AfterSetValueCallback = (s, v) => after = v;

            value.CurrentValue = 21;
            Assert.Equal(42, value.CurrentValue);
            Assert.Equal(42, after);
            // The assignment raises PropertyChanged once, for CurrentValue only.
            Assert.Equal(new[] { "CurrentValue" }, changes);
            // ToString gives the value, a space, and the unit from the description.
            Assert.Equal("42 mm", value.ToString());
            Assert.Equal(100, value.MaxValue);

            // The get-callback is applied on every read without changing the stored value: 42
            // reads as 43.
            value.OnGetValueCallback = (s, v) => (int)v + 1;
            Assert.Equal(43, value.CurrentValue);
        }

        [Fact]
        public void N14_Refs_ReadThroughForwardChangesAndBreak()
        {
            TRefGeneric<int> source = new TRefGeneric<int>(new TValueDescription("Src", "Quelle", "kg"), 0, 10, 1);
            // A reference built from another value reads through to it, shares its description,
            // and forwards its PropertyChanged events.
            TRefGeneric<int> reference = new TRefGeneric<int>(source);
            int forwarded = 0;
            reference.PropertyChanged += (s, e) => forwarded++;

            source.CurrentValue = 7;
            Assert.Equal(7, reference.CurrentValue);
            Assert.Equal(1, forwarded);
            Assert.Same(source, reference.Ref);
            Assert.Equal("Src", reference.Description.Name);

            // an own value breaks the reference, RestoreReference links it again
            reference.CurrentValue = 3;
            Assert.False(reference.IsReference);
            Assert.Null(reference.Ref);
            source.CurrentValue = 8;
            Assert.Equal(3, reference.CurrentValue);
            // The count goes from 1 to 2 because of the reference's own assignment; the source's
            // change to 8 is no longer forwarded once the link is broken.
            Assert.Equal(2, forwarded);
            reference.RestoreReference();
            // RestoreReference links to the previous source again, so the current value follows
            // it: 8.
            Assert.Equal(8, reference.CurrentValue);

            TRefGeneric<int> other = new TRefGeneric<int>(new TValueDescription("Other", null, "mm"), 0, 5, 4);
            // Setting Ref to another value switches reads, MaxValue and the unit to that value.
            reference.Ref = other;
            Assert.Equal(4, reference.CurrentValue);
            Assert.Equal(5, reference.MaxValue);
            Assert.Equal("4 mm", reference.ToString());                     // die Einheit des referenzierten Werts
        }

        #endregion

        #region N15 window management

        [Fact]
        public void N15_WindowContext_EntitiesContentsAndDirectDispatch()
        {
            TWindowContext context = new TWindowContext();
            TDocument document = new TDocument();
            // The entity is created by type name with constructor arguments, and registered under
            // its instance name "Main" for GetEntity.
            TDocumentEntity entity = (TDocumentEntity)context.AddEntity(typeof(TDocumentEntity).AssemblyQualifiedName, new object[] { document, "Main" });
            Assert.Same(entity, context.GetEntity("Main"));
            Assert.Same(document, entity.Entity);

            // Open finds TDocumentContent through TDocument's config attribute; the title defaults
            // to the content type's name.
            TDocumentContent content = (TDocumentContent)entity.Open(document);
            Assert.Equal("TDocumentContent", content.Title);
            Assert.Same(content, entity.GetContent(content.ID));

            // SendSyncMessage/SendAsyncMessage hand DeliverMessage to WPF's Dispatcher (not in Mono); the delivery itself:
            TMessageA message = new TMessageA(this);
            // Dispatch delivers a message only if its type is in the content's accepted list, so
            // the plain TWindowContentMessage is dropped.
            entity.Dispatch(message);
            entity.Dispatch(new TWindowContentMessage(this));
            Assert.Same(message, Assert.Single(content.Received));

            // A content's Entity can't be reassigned once set.
            Assert.Throws<InvalidOperationException>(() => content.Entity = entity);
            // After Remove, looking up the content or the entity throws InvalidOperationException.
            content.Remove();
            Assert.Throws<InvalidOperationException>(() => entity.GetContent(content.ID));
            entity.Remove();
            Assert.Throws<InvalidOperationException>(() => context.GetEntity("Main"));
        }

        [Fact]
        public void N15_WindowContext_RefusesUnknownTypesAndObjectsWithoutConfig()
        {
            TWindowContext context = new TWindowContext();
            // An unknown type name surfaces as a plain Exception whose inner exception names the
            // type.
            Exception e = Assert.Throws<Exception>(() => context.AddEntity("nsNowhere.TNoEntity", null));
            Assert.Contains("nsNowhere.TNoEntity", e.InnerException.Message);

            TDocumentEntity entity = new TDocumentEntity(new TDocument(), "Doc", context);
            // Opening an object whose type has no TWindowContentConfig throws.
            Assert.Throws<Exception>(() => entity.Open(new object()));
        }

        #endregion

        #region N18 add-ons

        [Fact]
        public void N18_AddOnBase_AttachDetachRules()
        {
            TCountingAddOn addOn = new TCountingAddOn();
            TAddOnHost host = new TAddOnHost();
            // Host is unavailable before attaching, and a null host is refused.
            Assert.Throws<InvalidOperationException>(() => addOn.CurrentHost);
            Assert.Throws<ArgumentNullException>(() => addOn.Attach(null));

            addOn.Attach(host);
            Assert.True(addOn.IsAttached);
            Assert.Same(host, addOn.CurrentHost);
            // Attaching twice, or detaching when not attached, throws InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => addOn.Attach(host));

            addOn.Detach(host);
            Assert.False(addOn.IsAttached);
            Assert.Throws<InvalidOperationException>(() => addOn.Detach(host));
            // Each hook ran exactly once; the refused calls didn't reach OnAttach or OnDetach.
            Assert.Equal(1, addOn.Attached);
            Assert.Equal(1, addOn.Detached);
        }

        #endregion
    }
}
