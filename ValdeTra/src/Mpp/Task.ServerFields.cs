/*
 * Holds, as plain get/set auto-properties on the partial Task class, the numbered custom slots
 * (thirty Text, twenty Number, twenty Flag, and ten each of Cost, Date, Start, Finish, Duration
 * and OutlineCode), five kinds of value for baselines 1 to 10, and a set of single task fields. No
 * property runs code on get or set, so each returns exactly what was last stored, and nothing
 * keeps related fields in step. The one method, InitAgileFields, reads the parent file reference
 * and that file's sprint list to give the task its agile starting values.
 */
namespace ValdeTra.Mpp
{
    /// <summary>
    /// The task fields that Project Server sends and that the file keeps as they are read: the
    /// custom fields, baselines 1 to 10 and a few more.
    /// </summary>
    public partial class Task
    {
        // Custom text fields.
        public string Text1 { get; set; }
        /// <summary>
        /// Text1 to Text30 are independent; an unset string slot stays null, and any value is
        /// stored without checks, so callers that print or compare these should handle null.
        /// </summary>
        public string Text2 { get; set; }
        public string Text3 { get; set; }
        public string Text4 { get; set; }
        public string Text5 { get; set; }
        public string Text6 { get; set; }
        public string Text7 { get; set; }
        public string Text8 { get; set; }
        public string Text9 { get; set; }
        public string Text10 { get; set; }
        public string Text11 { get; set; }
        public string Text12 { get; set; }
        public string Text13 { get; set; }
        public string Text14 { get; set; }
        public string Text15 { get; set; }
        public string Text16 { get; set; }
        public string Text17 { get; set; }
        public string Text18 { get; set; }
        public string Text19 { get; set; }
        public string Text20 { get; set; }
        public string Text21 { get; set; }
        public string Text22 { get; set; }
        public string Text23 { get; set; }
        public string Text24 { get; set; }
        public string Text25 { get; set; }
        public string Text26 { get; set; }
        public string Text27 { get; set; }
        public string Text28 { get; set; }
        public string Text29 { get; set; }
        public string Text30 { get; set; }

        // Custom number fields.
        public MPPNumber Number1 { get; set; }
        /// <summary>
        /// Number1 to Number20 hold MPPNumber values as given; the setter does no range or null
        /// check, so any normalising has to happen before assignment.
        /// </summary>
        public MPPNumber Number2 { get; set; }
        public MPPNumber Number3 { get; set; }
        public MPPNumber Number4 { get; set; }
        public MPPNumber Number5 { get; set; }
        public MPPNumber Number6 { get; set; }
        public MPPNumber Number7 { get; set; }
        public MPPNumber Number8 { get; set; }
        public MPPNumber Number9 { get; set; }
        public MPPNumber Number10 { get; set; }
        public MPPNumber Number11 { get; set; }
        public MPPNumber Number12 { get; set; }
        public MPPNumber Number13 { get; set; }
        public MPPNumber Number14 { get; set; }
        public MPPNumber Number15 { get; set; }
        public MPPNumber Number16 { get; set; }
        public MPPNumber Number17 { get; set; }
        public MPPNumber Number18 { get; set; }
        public MPPNumber Number19 { get; set; }
        public MPPNumber Number20 { get; set; }

        // Custom flag fields.
        public MPPBool Flag1 { get; set; }
        /// <summary>
        /// Each flag is an MPPBool rather than a bare bool, the same type InitAgileFields builds
        /// from the parent file and a value, so a flag can be set by constructing one that way.
        /// </summary>
        public MPPBool Flag2 { get; set; }
        public MPPBool Flag3 { get; set; }
        public MPPBool Flag4 { get; set; }
        public MPPBool Flag5 { get; set; }
        public MPPBool Flag6 { get; set; }
        public MPPBool Flag7 { get; set; }
        public MPPBool Flag8 { get; set; }
        public MPPBool Flag9 { get; set; }
        public MPPBool Flag10 { get; set; }
        public MPPBool Flag11 { get; set; }
        public MPPBool Flag12 { get; set; }
        public MPPBool Flag13 { get; set; }
        public MPPBool Flag14 { get; set; }
        public MPPBool Flag15 { get; set; }
        public MPPBool Flag16 { get; set; }
        public MPPBool Flag17 { get; set; }
        public MPPBool Flag18 { get; set; }
        public MPPBool Flag19 { get; set; }
        public MPPBool Flag20 { get; set; }

        // Custom cost fields.
        public MPPCost Cost1 { get; set; }
        /// <summary>
        /// Cost1 to Cost10 are separate from the baseline costs further down; writing one does not
        /// change any Baseline*Cost value.
        /// </summary>
        public MPPCost Cost2 { get; set; }
        public MPPCost Cost3 { get; set; }
        public MPPCost Cost4 { get; set; }
        public MPPCost Cost5 { get; set; }
        public MPPCost Cost6 { get; set; }
        public MPPCost Cost7 { get; set; }
        public MPPCost Cost8 { get; set; }
        public MPPCost Cost9 { get; set; }
        public MPPCost Cost10 { get; set; }

        // Custom date fields.
        public MPPDate Date1 { get; set; }
        /// <summary>
        /// Date1 to Date10, Start1 to Start10 and Finish1 to Finish10 share the MPPDate type but
        /// are unrelated slots: nothing here checks that StartN falls before FinishN, so a swapped
        /// pair is stored as is.
        /// </summary>
        public MPPDate Date2 { get; set; }
        public MPPDate Date3 { get; set; }
        public MPPDate Date4 { get; set; }
        public MPPDate Date5 { get; set; }
        public MPPDate Date6 { get; set; }
        public MPPDate Date7 { get; set; }
        public MPPDate Date8 { get; set; }
        public MPPDate Date9 { get; set; }
        public MPPDate Date10 { get; set; }
        public MPPDate Start1 { get; set; }
        public MPPDate Start2 { get; set; }
        public MPPDate Start3 { get; set; }
        public MPPDate Start4 { get; set; }
        public MPPDate Start5 { get; set; }
        public MPPDate Start6 { get; set; }
        public MPPDate Start7 { get; set; }
        public MPPDate Start8 { get; set; }
        public MPPDate Start9 { get; set; }
        public MPPDate Start10 { get; set; }
        public MPPDate Finish1 { get; set; }
        public MPPDate Finish2 { get; set; }
        public MPPDate Finish3 { get; set; }
        public MPPDate Finish4 { get; set; }
        public MPPDate Finish5 { get; set; }
        public MPPDate Finish6 { get; set; }
        public MPPDate Finish7 { get; set; }
        public MPPDate Finish8 { get; set; }
        public MPPDate Finish9 { get; set; }
        public MPPDate Finish10 { get; set; }

        // Custom duration fields.
        public MPPDuration Duration1 { get; set; }
        /// <summary>
        /// Duration1 to Duration10 are not derived from StartN and FinishN; each is stored and
        /// returned on its own.
        /// </summary>
        public MPPDuration Duration2 { get; set; }
        public MPPDuration Duration3 { get; set; }
        public MPPDuration Duration4 { get; set; }
        public MPPDuration Duration5 { get; set; }
        public MPPDuration Duration6 { get; set; }
        public MPPDuration Duration7 { get; set; }
        public MPPDuration Duration8 { get; set; }
        public MPPDuration Duration9 { get; set; }
        public MPPDuration Duration10 { get; set; }

        // Custom outline codes.
        public string OutlineCode1 { get; set; }
        /// <summary>
        /// Outline codes are held as plain strings, so the stored text is exactly what readers get
        /// back.
        /// </summary>
        public string OutlineCode2 { get; set; }
        public string OutlineCode3 { get; set; }
        public string OutlineCode4 { get; set; }
        public string OutlineCode5 { get; set; }
        public string OutlineCode6 { get; set; }
        public string OutlineCode7 { get; set; }
        public string OutlineCode8 { get; set; }
        public string OutlineCode9 { get; set; }
        public string OutlineCode10 { get; set; }

        // Baselines 1 to 10 (the plain Baseline* fields are baseline 0).
        public MPPCost Baseline1Cost { get; set; }
        /// <summary>
        /// The baseline number sits inside each name: Baseline3Cost, Baseline3Duration,
        /// Baseline3Start, Baseline3Finish and Baseline3Work together make up baseline 3, but they
        /// are five separate properties, so copying or clearing a baseline means touching all five.
        /// </summary>
        public MPPCost Baseline2Cost { get; set; }
        public MPPCost Baseline3Cost { get; set; }
        public MPPCost Baseline4Cost { get; set; }
        public MPPCost Baseline5Cost { get; set; }
        public MPPCost Baseline6Cost { get; set; }
        public MPPCost Baseline7Cost { get; set; }
        public MPPCost Baseline8Cost { get; set; }
        public MPPCost Baseline9Cost { get; set; }
        public MPPCost Baseline10Cost { get; set; }

        /// <summary>
        /// Baseline durations are stored, not computed from the matching BaselineNStart and
        /// BaselineNFinish, so the three can disagree if only some are updated.
        /// </summary>
        public MPPDuration Baseline1Duration { get; set; }
        public MPPDuration Baseline2Duration { get; set; }
        public MPPDuration Baseline3Duration { get; set; }
        public MPPDuration Baseline4Duration { get; set; }
        public MPPDuration Baseline5Duration { get; set; }
        public MPPDuration Baseline6Duration { get; set; }
        public MPPDuration Baseline7Duration { get; set; }
        public MPPDuration Baseline8Duration { get; set; }
        public MPPDuration Baseline9Duration { get; set; }
        public MPPDuration Baseline10Duration { get; set; }

        /// <summary>
        /// Start and finish for the same baseline index form a pair; as with the custom dates,
        /// their order is not enforced.
        /// </summary>
        public MPPDate Baseline1Start { get; set; }
        public MPPDate Baseline2Start { get; set; }
        public MPPDate Baseline3Start { get; set; }
        public MPPDate Baseline4Start { get; set; }
        public MPPDate Baseline5Start { get; set; }
        public MPPDate Baseline6Start { get; set; }
        public MPPDate Baseline7Start { get; set; }
        public MPPDate Baseline8Start { get; set; }
        public MPPDate Baseline9Start { get; set; }
        public MPPDate Baseline10Start { get; set; }
        public MPPDate Baseline1Finish { get; set; }
        public MPPDate Baseline2Finish { get; set; }
        public MPPDate Baseline3Finish { get; set; }
        public MPPDate Baseline4Finish { get; set; }
        public MPPDate Baseline5Finish { get; set; }
        public MPPDate Baseline6Finish { get; set; }
        public MPPDate Baseline7Finish { get; set; }
        public MPPDate Baseline8Finish { get; set; }
        public MPPDate Baseline9Finish { get; set; }
        public MPPDate Baseline10Finish { get; set; }

        /// <summary>
        /// Baseline work is typed MPPWork, the same as RegularWork below, and is kept apart from
        /// the MPPDuration baseline durations above.
        /// </summary>
        public MPPWork Baseline1Work { get; set; }
        public MPPWork Baseline2Work { get; set; }
        public MPPWork Baseline3Work { get; set; }
        public MPPWork Baseline4Work { get; set; }
        public MPPWork Baseline5Work { get; set; }
        public MPPWork Baseline6Work { get; set; }
        public MPPWork Baseline7Work { get; set; }
        public MPPWork Baseline8Work { get; set; }
        public MPPWork Baseline9Work { get; set; }
        public MPPWork Baseline10Work { get; set; }

        // Other task fields kept as read from Project Server.
        public MPPBookingType BookingType { get; set; }
        /// <summary>
        /// These flags keep whatever state was stored; none is recalculated here, so Overallocated
        /// or UpdateNeeded, for example, can go stale if other task data changes afterwards.
        /// </summary>
        public MPPBool Confirmed { get; set; }
        public MPPBool EffortDriven { get; set; }
        public MPPBool GroupBySummary { get; set; }
        public MPPBool LevelAssignments { get; set; }
        public MPPBool LevelingCanSplit { get; set; }
        public MPPBool LinkedFields { get; set; }
        public MPPBool Overallocated { get; set; }
        public MPPBool ResponsePending { get; set; }
        public MPPBool TeamStatusPending { get; set; }
        public MPPBool UpdateNeeded { get; set; }
        /// <summary>
        /// OutlineNumber is stored text and is not rebuilt from the task's place in the outline by
        /// this property.
        /// </summary>
        public string Contact { get; set; }
        public string OutlineNumber { get; set; }
        public string Project { get; set; }
        public string SubprojectFile { get; set; }
        /// <summary>
        /// Created has no initializer, so it is not stamped when a task object is made and stays at
        /// its default until set.
        /// </summary>
        public MPPDate Created { get; set; }
        public MPPWork RegularWork { get; set; }
        public MPPCost VAC { get; set; }
        /// <summary>
        /// Setting WBSPredecessors or WBSSuccessors replaces the list held by the property; nothing
        /// here keeps one task's successors in step with another task's predecessors.
        /// </summary>
        public MPPRelationList WBSPredecessors { get; set; }
        public MPPRelationList WBSSuccessors { get; set; }

        /// <summary>
        /// A task read from a server starts outside the agile board: not agile, in the unassigned
        /// sprint.
        /// </summary>
        public void InitAgileFields()
        {
            // m_parentfile must be set before this call: the next line dereferences it, so a null
            // parent file fails there with a NullReferenceException after Agile has already been
            // replaced. Calling the method again resets Agile to false, discarding any earlier
            // setting.
            Agile = new MPPBool(m_parentfile, false);
            // Takes the entry at index 0 of the parent file's Sprints, so that collection must
            // already have an entry there when this runs; calling the method again resets any
            // later sprint choice back to it.
            Sprint = m_parentfile.Sprints[0];
        }
    }
}
