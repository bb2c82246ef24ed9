using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace PrinoZa
{
    /// <summary>
    /// Class library wrapper for the Client Side Object Model 
    /// </summary>
    public partial class ProjectConsumer
    {
        /// <summary>
        /// Class to hold our CSOM XML request information
        /// </summary>
        public partial class CSOM
        {
            /// <summary>
            /// Replacement for a node in CSOM XML that represents an ObjectIdentityQuery
            /// </summary>
            [XmlRoot(ElementName = "ObjectIdentityQuery", Namespace = "http://schemas.microsoft.com/sharepoint/clientquery/2009")]
            public class ObjectIdentityQuery : CSOM.Element
            {
                /// <summary>
                /// Object path id
                /// </summary>
                [XmlAttribute(AttributeName = "ObjectPathId")]
                public int ObjectPathId
                {
                    get;
                    set;
                }
            }

            /// <summary>
            /// Replacement for a node in CSOM XML that represents an Parameter
            /// </summary>
            [XmlRoot(ElementName = "Parameter", Namespace = "http://schemas.microsoft.com/sharepoint/clientquery/2009")]
            public class Parameter
            {
                /// <summary>
                /// Parameter type
                /// </summary>
                [XmlAttribute(AttributeName = "Type")]
                public string Type
                {
                    get;
                    set;
                }
                /// <summary>
                /// Parameter text
                /// </summary>
                [XmlText]
                public string Text
                {
                    get;
                    set;
                }
                /// <summary>
                /// Parameter object child
                /// </summary>
                [XmlElement(ElementName = "Object", Namespace = "http://schemas.microsoft.com/sharepoint/clientquery/2009")]
                public Object Object
                {
                    get;
                    set;
                }
                /// <summary>
                /// Smart parameter support
                /// </summary>
                [XmlAttribute(AttributeName = "ObjectPathId")]
                public string ObjectPathId
                {
                    get;
                    set;
                }
            }

            /// <summary>
            /// Replacement for a node in CSOM XML that represents an Parameters
            /// </summary>
            [XmlRoot(ElementName = "Parameters", Namespace = "http://schemas.microsoft.com/sharepoint/clientquery/2009")]
            public class Parameters
            {
                /// <summary>
                /// Parameter list
                /// </summary>
                [XmlElement(ElementName = "Parameter", Namespace = "http://schemas.microsoft.com/sharepoint/clientquery/2009")]
                public List<Parameter> Parameter
                {
                    get;
                    set;
                }
            }

            /// <summary>
            /// Replacement for a node in CSOM XML that represents an Method
            /// </summary>
            [XmlRoot(ElementName = "Method", Namespace = "http://schemas.microsoft.com/sharepoint/clientquery/2009")]
            public class Method : CSOM.Element
            {
                /// <summary>
                /// Parameters
                /// </summary>
                [XmlElement(ElementName = "Parameters", Namespace = "http://schemas.microsoft.com/sharepoint/clientquery/2009")]
                public Parameters Parameters
                {
                    get;
                    set;
                }
                /// <summary>
                /// The method name
                /// </summary>
                [XmlAttribute(AttributeName = "Name")]
                public string Name
                {
                    get;
                    set;
                }
                /// <summary>
                /// Object path id
                /// </summary>
                [XmlAttribute(AttributeName = "ObjectPathId")]
                public string ObjectPathId
                {
                    get;
                    set;
                }
                /// <summary>
                /// Reference Id to the parent
                /// </summary>
                [XmlAttribute(AttributeName = "ParentId")]
                public string ParentId
                {
                    get;
                    set;
                }
            }

            /// <summary>
            /// Replacement for a node in CSOM XML that represents an Object
            /// </summary>
            [XmlRoot(ElementName = "Object", Namespace = "http://schemas.microsoft.com/sharepoint/clientquery/2009")]
            public class Object
            {
                /// <summary>
                /// Object type
                /// </summary>
                [XmlAttribute(AttributeName = "Type")]
                public string Type
                {
                    get;
                    set;
                }
                /// <summary>
                /// Object text
                /// </summary>
                [XmlText]
                public string Text
                {
                    get;
                    set;
                }
            }

            /// <summary>
            /// Replacement for a node in CSOM XML that represents an Actions
            /// </summary>
            [XmlRoot(ElementName = "Actions", Namespace = "http://schemas.microsoft.com/sharepoint/clientquery/2009")]
            public class Actions
            {
                /// <summary>
                /// Child list
                /// </summary>
                [XmlElement(ElementName = "ObjectPath", Type =typeof(CSOM.ObjectPath), Namespace = "http://schemas.microsoft.com/sharepoint/clientquery/2009")]
                [XmlElement(ElementName = "ObjectIdentityQuery", Type = typeof(CSOM.ObjectIdentityQuery), Namespace = "http://schemas.microsoft.com/sharepoint/clientquery/2009")]
                [XmlElement(ElementName = "Method", Type = typeof(CSOM.Method), Namespace = "http://schemas.microsoft.com/sharepoint/clientquery/2009")]
                public List<CSOM.Element> Children
                {
                    get;
                    set;
                }
            }

            /// <summary>
            /// Replacement for a node in CSOM XML that represents an Constructor
            /// </summary>
            [XmlRoot(ElementName = "Constructor", Namespace = "http://schemas.microsoft.com/sharepoint/clientquery/2009")]
            public class Constructor : CSOM.Element
            {
                /// <summary>
                /// Type Id (Guid) of the object to be created
                /// </summary>
                [XmlAttribute(AttributeName = "TypeId")]
                public string TypeId
                {
                    get;
                    set;
                }

                /// <summary>
                /// Left null unless AddConstructor is given a parameter, in which case no
                /// Parameters element is written.
                /// </summary>
                [XmlElement(ElementName = "Parameters", Namespace = "http://schemas.microsoft.com/sharepoint/clientquery/2009")]
                public Parameters Parameters
                {
                    get;
                    set;
                }
            }

            /// <summary>
            /// Replacement for a node in CSOM XML that represents an Property
            /// </summary>
            [XmlRoot(ElementName = "Property", Namespace = "http://schemas.microsoft.com/sharepoint/clientquery/2009")]
            public class Property : CSOM.Element
            {
                /// <summary>
                /// Reference Id to the parent
                /// </summary>
                [XmlAttribute(AttributeName = "ParentId")]
                public int ParentId
                {
                    get;
                    set;
                }
                /// <summary>
                /// Property name
                /// </summary>
                [XmlAttribute(AttributeName = "Name")]
                public string Name
                {
                    get;
                    set;
                }
            }

            /// <summary>
            /// Replacement for a node in CSOM XML that represents an ObjectPaths
            /// </summary>
            [XmlRoot(ElementName = "ObjectPaths", Namespace = "http://schemas.microsoft.com/sharepoint/clientquery/2009")]
            public class ObjectPaths
            {
                /// <summary>
                /// Child list objects
                /// </summary>
                [XmlElement(ElementName = "Constructor", Type = typeof(CSOM.Constructor), Namespace = "http://schemas.microsoft.com/sharepoint/clientquery/2009")]
                [XmlElement(ElementName = "Property", Type = typeof(CSOM.Property), Namespace = "http://schemas.microsoft.com/sharepoint/clientquery/2009")]
                [XmlElement(ElementName = "Method", Type = typeof(CSOM.Method), Namespace = "http://schemas.microsoft.com/sharepoint/clientquery/2009")]
                public List<CSOM.Element> Children
                {
                    get;
                    set;
                }
            }

            /// <summary>
            /// Replacement for a node in CSOM XML that represents an Request
            /// </summary>
            [XmlRoot(ElementName = "Request", Namespace = "http://schemas.microsoft.com/sharepoint/clientquery/2009")]
            public class Request
            {
                /// <summary>
                /// The actions to execute
                /// </summary>
                [XmlElement(ElementName = "Actions", Namespace = "http://schemas.microsoft.com/sharepoint/clientquery/2009")]
                public Actions Actions
                {
                    get;
                    set;
                }
                /// <summary>
                /// The object path to act against
                /// </summary>
                [XmlElement(ElementName = "ObjectPaths", Namespace = "http://schemas.microsoft.com/sharepoint/clientquery/2009")]
                public ObjectPaths ObjectPaths
                {
                    get;
                    set;
                }

                /// <summary>
                /// Required for the REST / JSOM clients
                /// </summary>
                [XmlAttribute(AttributeName = "AddExpandoFieldTypeSuffix")]
                public bool AddExpandoFieldTypeSuffix
                {
                    get;
                    set;
                }
                /// <summary>
                /// Required schema version for implimentation
                /// </summary>
                [XmlAttribute(AttributeName = "SchemaVersion")]
                public string SchemaVersion
                {
                    get;
                    set;
                }
                /// <summary>
                /// Required library version for implimentation
                /// </summary>
                [XmlAttribute(AttributeName = "LibraryVersion")]
                public string LibraryVersion
                {
                    get;
                    set;
                }
                /// <summary>
                /// Required application name for implimentation
                /// </summary>
                [XmlAttribute(AttributeName = "ApplicationName")]
                public string ApplicationName
                {
                    get;
                    set;
                }

                /// <summary>
                /// Easy way of counting ids so that we don't have to manually count them
                /// </summary>
                private int id = 0;
                /// <summary>
                /// Reading this property changes state: each read consumes an id. Reading it while
                /// debugging, or twice in one initializer, leaves gaps in the numbering and shifts
                /// every later id.
                /// </summary>
                private int getId
                {
                    // Pre-increment, so the first id handed out is 1 and 0 is never used. Every
                    // builder call below takes a fresh id from this one counter, whether the
                    // element lands in ObjectPaths or Actions, so ids are unique across the whole
                    // request and rise in call order.
                    get { return ++id; }
                }

                /// <summary>
                /// Constructor
                /// </summary>
                public Request()
                {
                    // Declare some sane defaults
                    AddExpandoFieldTypeSuffix = true;
                    // These version and name strings go out as root attributes on every request
                    // unless the caller overwrites them before serializing.
                    SchemaVersion = "15.0.0.0";
                    LibraryVersion = "15.0.0.0";
                    ApplicationName = ".NET Library";

                    // Create our action and objectpath containers
                    Actions = new Actions();
                    // The child lists are created here because the Add methods append to them
                    // without checking for null. Replacing them with null afterwards makes those
                    // calls throw.
                    Actions.Children = new List<Element>();
                    ObjectPaths = new ObjectPaths();
                    ObjectPaths.Children = new List<Element>();
                }

                // Converts the request to its XML representation
                public override string ToString()
                {
                    XmlWriterSettings xmlSettings = new XmlWriterSettings();
                    // Dropping the declaration lets the output be embedded in a larger request
                    // body without a prolog appearing in the middle.
                    xmlSettings.OmitXmlDeclaration = true;

                    // The type comes from the runtime instance. A subclass of Request therefore
                    // serializes under its own type, and that type needs serializable members.
                    var serializer = new XmlSerializer(this.GetType());

                    using (var stringWriter = new StringWriter())
                    {
                        using (XmlWriter writer = XmlWriter.Create(stringWriter, xmlSettings))
                        {
                            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                            // Mapping the clientquery namespace to the empty prefix makes it the
                            // default xmlns on the root, so child elements are written without
                            // prefixes.
                            ns.Add("", "http://schemas.microsoft.com/sharepoint/clientquery/2009");
                            serializer.Serialize(writer, this, ns);
                            // Returns while the XmlWriter is still open. The serializer writes the
                            // whole document before returning, but any buffered output would only
                            // be flushed when the writer is disposed.
                            return stringWriter.ToString();
                        }
                    }
                }

                /// <summary>
                /// Method to add our constructor object to the Request. All new objects need to be created in our CSOM Request via this method
                /// </summary>
                /// <param name="guid"></param>
                /// <param name="param"></param>
                /// <param name="addAction"></param>
                /// <returns></returns>
                public Element AddConstructor(Guid guid, Parameter param = null, bool addAction = true)
                {
                    // Id is taken before any action is added, so the constructor always gets the
                    // lower id. Example: on a fresh request, AddConstructor gives the constructor
                    // id 1 and its ObjectPath action id 2.
                    Constructor constructor = new Constructor()
                    {
                        Id = getId,
                        TypeId = GetText(guid),
                    };

                    if (param != null)
                    {
                        constructor.Parameters = new Parameters();
                        constructor.Parameters.Parameter = new List<Parameter>();
                        constructor.Parameters.Parameter.Add(param);
                    }

                    // The constructor goes into ObjectPaths, which only declares it. The server
                    // only acts on it through the ObjectPath entry that AddObjectPath puts into
                    // Actions, so with addAction false the caller must reference constructor.Id
                    // later.
                    ObjectPaths.Children.Add(constructor);

                    // Pass addAction false when this object is only an intermediate path for a
                    // later method or property. An ObjectPath action is then not queued for it.
                    if (addAction)
                        AddObjectPath(constructor.Id);

                    return constructor;
                }

                /// <summary>
                /// Magical method to reference a predefined object in the CSOM request into the actions queue
                /// </summary>
                /// <param name="objectPathId"></param>
                /// <returns></returns>
                public Element AddObjectPath(int objectPathId)
                {
                    // The action gets its own id, separate from the path it points to.
                    // ObjectPathId must be the Id of an element already in ObjectPaths; this is
                    // not checked here.
                    ObjectPath objectPath = new ObjectPath()
                    {
                        Id = getId,
                        ObjectPathId = objectPathId,
                    };

                    // Actions are serialized in the order they are added, so the call order of
                    // these methods sets the order in which the request lists them.
                    Actions.Children.Add(objectPath);

                    return objectPath;
                }
                /// <summary>
                /// Magical method to add an ObjectIdentityQuery with the CSOM request into the actions queue
                /// </summary>
                /// <param name="objectPathId"></param>
                /// <returns></returns>
                public Element AddObjectIdentityQuery(int objectPathId)
                {
                    // Same id rule as AddObjectPath. The query takes its own id and points at an
                    // existing path through ObjectPathId.
                    ObjectIdentityQuery query = new ObjectIdentityQuery()
                    {
                        Id = getId,
                        ObjectPathId = objectPathId,
                    };

                    Actions.Children.Add(query);

                    return query;
                }

                /// <summary>
                /// Method to add a child property to an already declared object. ObjectPath and Actions are mutually exclusive, they are different functions, as ObjectPath is meta data, Actions is the call to the meta data
                /// </summary>
                /// <param name="parent"></param>
                /// <param name="name"></param>
                /// <param name="addAction"></param>
                /// <returns></returns>
                public Element AddProperty(Element parent, string name, bool addAction = true)
                {
                    // parent.Id is read without a null check, so a null parent throws
                    // NullReferenceException before anything is added and before the counter moves
                    // past this id.
                    Property property = new Property()
                    {
                        Id = getId,
                        ParentId = parent.Id,
                        Name = name,
                    };

                    // Like constructors, properties are declared in ObjectPaths and are only acted
                    // on through the optional ObjectPath action below.
                    ObjectPaths.Children.Add(property);

                    if (addAction)
                        AddObjectPath(property.Id);

                    return property;
                }

                /// <summary>
                /// Method to add a child method to an already declared object
                /// </summary>
                /// <param name="parent"></param>
                /// <param name="name"></param>
                /// <param name="param"></param>
                /// <param name="addAction"></param>
                /// <returns></returns>
                public Element AddMethod(Element parent, string name, Parameter param = null, bool addAction = true)
                {
                    // ParentId is a string on Method but an int on Property. Both serialize as the
                    // same decimal text, so the XML looks alike even though the types differ.
                    Method method = new Method()
                    {
                        Id = getId,
                        ParentId = parent.Id.ToString(),
                        Name = name,
                    };

                    // Only one parameter fits through this overload. Use the list overload for
                    // methods that take several parameters.
                    if (param != null)
                    {
                        method.Parameters = new Parameters();
                        method.Parameters.Parameter = new List<Parameter>();
                        method.Parameters.Parameter.Add(param);
                    }

                    // This overload declares the method as a path for later references. The int
                    // overload instead puts the method straight into Actions as a call.
                    ObjectPaths.Children.Add(method);

                    if (addAction)
                        AddObjectPath(method.Id);

                    return method;
                }

                /// <summary>
                /// Method to add a child method to an already declared object
                /// </summary>
                /// <param name="objectPathId"></param>
                /// <param name="name"></param>
                /// <param name="param"></param>
                /// <returns></returns>
                public Element AddMethod(int objectPathId, string name, List<Parameter> param = null)
                {
                    // ObjectPathId here refers to the object the method is invoked on, not to a
                    // parent path. The method goes into Actions directly, with no ObjectPaths
                    // entry, so no other element can point to it as a path.
                    Method method = new Method()
                    {
                        Id = getId,
                        Name = name,
                        ObjectPathId = objectPathId.ToString(),
                    };

                    // A null list leaves Parameters null, so no Parameters element is written. An
                    // empty list writes an empty Parameters element instead. The caller's list is
                    // copied with AddRange, so changing it afterwards does not alter the request.
                    if (param != null)
                    {
                        method.Parameters = new Parameters();
                        method.Parameters.Parameter = new List<Parameter>();
                        method.Parameters.Parameter.AddRange(param);
                    }

                    Actions.Children.Add(method);

                    return method;
                }

                /// <summary>
                /// Magical bit of code to convert a guid into the proper object representation required by various CSOM calls
                /// </summary>
                /// <param name="guid"></param>
                /// <returns></returns>
                public static string GetText(Guid guid)
                {
                    // The doubled braces are format escapes, so the output is the default "D" guid
                    // text wrapped in literal braces, e.g. {00000000-0000-0000-0000-000000000000}
                    // for an all-zero guid written out in that form.
                    return string.Format("{{{0}}}", guid.ToString());
                }
            }

        }

        /// <summary>
        /// Task constraint types
        /// </summary>
        public enum ConstraintType
        {
            NotSpecified = 0,
            AsSoonAsPossible = 1,
            AsLateAsPossible = 2,
            MustStartOn = 3,
            MustFinishOn = 4,
            StartNoEarlierThan = 5,
            StartNoLaterThan = 6,
            FinishNoEarlierThan = 7,
            FinishNoLaterThan = 8,
        }

        /// <summary>
        /// Position of the currency symbol
        /// </summary>
        public enum CurrencySymbolPosition
        {
            NotSpecified = 0,
            Before = 1,
            After = 2,
            BeforeWithSpace = 3,
            AfterWithSpace = 4,
        }

        /// <summary>
        /// Rollup types for custom fields
        /// </summary>
        public enum CustomFieldRollupType
        {
            NotSpecified = 0,
            Max = 1,
            Min = 2,
            Count = 3,
            Sum = 4,
            Average = 5,
            AverageSublevel = 6,
            CountSublevel = 7,
            CountNonSummary = 8,
            StdDev = 9,
            Formula = 10,
            None = 11,
        }

        /// <summary>
        /// Custom field data types
        /// </summary>
        public enum CustomFieldType
        {
            /// <summary>
            /// These values are sparse, not a 0-based sequence, so do not iterate over the range or
            /// renumber them.
            /// </summary>
            DATE = 4,
            DURATION = 6,
            COST = 9,
            NUMBER = 15,
            FLAG = 17,
            TEXT = 21,
            FINISHDATE = 27,
        }

        /// <summary>
        /// Task link dependency types
        /// </summary>
        public enum DependencyType
        {
            /// <summary>
            /// FinishStart is 1, not 0, so default(DependencyType) is FinishFinish.
            /// </summary>
            FinishFinish = 0,
            FinishStart = 1,
            StartFinish = 2,
            StartStart = 3,
        }

        /// <summary>
        /// Queue job states
        /// </summary>
        public enum JobState
        {
            Unknown = 0,
            ReadyForProcessing = 1,
            SendIncomplete = 2,
            Processing = 3,
            Success = 4,
            Failed = 5,
            FailedNotBlocking = 6,
            ProcessingDeferred = 7,
            CorrelationBlocked = 8,
            Canceled = 9,
            OnHold = 10,
            Sleeping = 11,
            ReadyForLaunch = 12,
            /// <summary>
            /// LastState marks the end of the range, not a state a job is in.
            /// </summary>
            LastState = 13,
        }

        /// <summary>
        /// Lookup table sort orders
        /// </summary>
        public enum LookupTableSortOrder
        {
            UserDefined = 0,
            Ascending = 1,
            Descending = 2,
        }

        /// <summary>
        /// Project types
        /// </summary>
        public enum ProjectType
        {
            NotSpecified = -1,
            MinRequestValue = 0,
            /// <summary>
            /// Project shares the value 0 with MinRequestValue. Enum.ToString on a shared value may
            /// return either name, so compare these values numerically, not by name.
            /// </summary>
            Project = 0,
            Template = 1,
            Global = 2,
            ResGlobal = 3,
            LightWeightProject = 4,
            InsertedProject = 5,
            MasterProject = 6,
            TimesheetAdminProject = 7,
            /// <summary>
            /// The New* values equal the base type plus NewOffset (100), e.g. Template 1 becomes
            /// NewTemplate 101. MaxRequestValue is also 101, so NewGlobal and NewResGlobal fall
            /// above that bound.
            /// </summary>
            NewProject = 100,
            NewOffset = 100,
            NewTemplate = 101,
            MaxRequestValue = 101,
            NewGlobal = 102,
            NewResGlobal = 103,
            /// <summary>
            /// The Inactive* values equal the base type plus InactiveOffset (1000), e.g. Global 2
            /// becomes InactiveGlobal 1002.
            /// </summary>
            InactiveProject = 1000,
            InactiveOffset = 1000,
            InactiveTemplate = 1001,
            InactiveGlobal = 1002,
        }

        /// <summary>
        /// Queue message types
        /// </summary>
        public enum QueueMsgType
        {
            Unknown = 0,
            NotificationMessage = 18,
            ProjectCheckIn = 21,
            ProjectCreate = 22,
            ProjectDelete = 23,
            ProjectPublish = 24,
            ProjectUpdate = 28,
            PublishNotifications = 30,
            QueueCleanup = 31,
        }

        /// <summary>
        /// Standard rate formats
        /// </summary>
        public enum StandardRateFormat
        {
            Minute = 1,
            Hour = 2,
            Day = 3,
            Week = 4,
            Month = 5,
            /// <summary>
            /// Values are not contiguous: 6 is skipped, so casting 6 gives an unnamed value.
            /// </summary>
            Year = 7,
            Material = 8,
        }

        /// <summary>
        /// Task types
        /// </summary>
        public enum TaskType
        {
            FixedUnits = 0,
            FixedDuration = 1,
            FixedWork = 2,
            /// <summary>
            /// Dummy lies outside the 0 to 2 range of the real task types.
            /// </summary>
            Dummy = 1000,
        }

        /// <summary>
        /// Work formats
        /// </summary>
        public enum WorkFormat
        {
            Minute = 1,
            Hour = 2,
            Day = 3,
            Week = 4,
            Month = 5,
        }
    }
}
