using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace ValdeTra.Mpp
{
    /// <summary>
    /// The links of a task. As text it is the list that Project shows in its Predecessors column:
    /// task IDs separated by commas, each followed by the link type when it is not FS or has a lag,
    /// and by the lag ("2", "3SS", "4FS+2 days", "5FF-4h", "6FS+1ed").
    /// </summary>
    public class MPPRelationList : IEnumerable<MPPRelation>
    {
        private static readonly Regex s_item = new Regex(
            @"^\s*(\d+)\s*([A-Za-z]{2})?\s*(?:([+-])(.+))?$", RegexOptions.Compiled);

        private readonly List<MPPRelation> m_list = new List<MPPRelation>();

        public MPPRelationList()
        {
        }

        /// <summary>
        /// Parses the list text, finding the tasks by ID in the file. Items that do not parse or
        /// name no task are left out.
        /// </summary>
        public MPPRelationList(MPPFile file, string text, Task owner)
        {
            if (string.IsNullOrWhiteSpace(text)) return;
            foreach (var part in text.Split(','))
            {
                var m = s_item.Match(part);
                if (!m.Success) continue;
                int id = int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
                var task = file.AllTasks.Cast<Task>().FirstOrDefault(t => t.ID == id && !t.IsNull);
                if (task == null) continue;
                var relation = new MPPRelation(file) { RelTask = task, ParentTask = owner };
                if (m.Groups[2].Success)
                {
                    var type = MPPRelation.ParseType(m.Groups[2].Value);
                    if (type == null) continue;
                    relation.Type = type.Value;
                }
                if (m.Groups[3].Success)
                {
                    var lag = new MPPDuration(file, m.Groups[4].Value);
                    if (!lag.correct) continue;
                    if (m.Groups[3].Value == "-") lag = new MPPDuration(file, -lag.MppValue, lag.TypeAsInt);
                    relation.Duration = lag;
                }
                m_list.Add(relation);
            }
        }

        public int Count { get { return m_list.Count; } }

        public MPPRelation this[int index] { get { return m_list[index]; } }

        public void add(MPPRelation relation)
        {
            m_list.Add(relation);
        }

        public void remove(MPPRelation relation)
        {
            m_list.Remove(relation);
        }

        public void removeAll()
        {
            m_list.Clear();
        }

        /// <summary>
        /// Removes the relations that match; returns how many were removed.
        /// </summary>
        public int RemoveIf(Predicate<MPPRelation> match)
        {
            return m_list.RemoveAll(match);
        }

        public bool Contains(Task task)
        {
            return RelationForTask(task) != null;
        }

        public MPPRelation RelationForTask(Task task)
        {
            return m_list.FirstOrDefault(r => r.RelTask == task);
        }

        public IEnumerator<object> iterator()
        {
            return m_list.Cast<object>().GetEnumerator();
        }

        public ArrayList GetListAsRelation()
        {
            return new ArrayList(m_list);
        }

        public IEnumerator<MPPRelation> GetEnumerator()
        {
            return m_list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_list.GetEnumerator();
        }

        public override string ToString()
        {
            return string.Join(",", m_list.Where(r => r.RelTask != null).Select(r =>
            {
                var text = r.RelTask.ID.ToString(CultureInfo.InvariantCulture);
                bool hasLag = r.Duration != null && r.Duration.MppValue != 0;
                if (r.Type != RelationEnum.FINISH_START || hasLag) text += r.TypeString;
                if (hasLag) text += (r.Duration.MppValue > 0 ? "+" : "") + r.Duration.ToString();
                return text;
            }));
        }
    }
}
