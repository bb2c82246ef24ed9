using System;
using System.Linq;
using ValdeTra.Support.Collections;

namespace ValdeTra.Mpp
{
    public partial class Task : Support.Collections.ICloneable, IDisposable
    {
        /// <summary>
        /// A user-defined outline code from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public string EnterpriseTaskOutlineCode20
        {
             // The getter returns exactly what the setter last stored, with nothing computed or
             // defaulted on the way out, so a null or empty string comes back unchanged.
             get
             {
                // Outline codes 20 to 30 are exposed here as plain strings, and nothing in these
                // accessors checks the value against a code structure or a lookup table.
                return m_EnterpriseTaskOutlineCode20;
             }
             set
             {
                 // The setter does no validation, trimming or length check, raises no change
                 // notification, and takes no lock, so any string including null is kept as is and
                 // concurrent writers leave whichever value was assigned last.
                 m_EnterpriseTaskOutlineCode20 = value;
             }
        }
        /// <summary>
        /// A user-defined outline code from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public string EnterpriseTaskOutlineCode21
        {
             get
             {
                return m_EnterpriseTaskOutlineCode21;
             }
             set
             {
                 m_EnterpriseTaskOutlineCode21 = value;
             }
        }
        /// <summary>
        /// A user-defined outline code from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public string EnterpriseTaskOutlineCode22
        {
             get
             {
                return m_EnterpriseTaskOutlineCode22;
             }
             set
             {
                 m_EnterpriseTaskOutlineCode22 = value;
             }
        }
        /// <summary>
        /// A user-defined outline code from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public string EnterpriseTaskOutlineCode23
        {
             get
             {
                return m_EnterpriseTaskOutlineCode23;
             }
             set
             {
                 m_EnterpriseTaskOutlineCode23 = value;
             }
        }
        /// <summary>
        /// A user-defined outline code from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public string EnterpriseTaskOutlineCode24
        {
             get
             {
                return m_EnterpriseTaskOutlineCode24;
             }
             set
             {
                 m_EnterpriseTaskOutlineCode24 = value;
             }
        }
        /// <summary>
        /// A user-defined outline code from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public string EnterpriseTaskOutlineCode25
        {
             get
             {
                return m_EnterpriseTaskOutlineCode25;
             }
             set
             {
                 m_EnterpriseTaskOutlineCode25 = value;
             }
        }
        /// <summary>
        /// A user-defined outline code from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public string EnterpriseTaskOutlineCode26
        {
             get
             {
                return m_EnterpriseTaskOutlineCode26;
             }
             set
             {
                 m_EnterpriseTaskOutlineCode26 = value;
             }
        }
        /// <summary>
        /// A user-defined outline code from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public string EnterpriseTaskOutlineCode27
        {
             get
             {
                return m_EnterpriseTaskOutlineCode27;
             }
             set
             {
                 m_EnterpriseTaskOutlineCode27 = value;
             }
        }
        /// <summary>
        /// A user-defined outline code from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public string EnterpriseTaskOutlineCode28
        {
             get
             {
                return m_EnterpriseTaskOutlineCode28;
             }
             set
             {
                 m_EnterpriseTaskOutlineCode28 = value;
             }
        }
        /// <summary>
        /// A user-defined outline code from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public string EnterpriseTaskOutlineCode29
        {
             get
             {
                return m_EnterpriseTaskOutlineCode29;
             }
             set
             {
                 m_EnterpriseTaskOutlineCode29 = value;
             }
        }
        /// <summary>
        /// A user-defined outline code from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public string EnterpriseTaskOutlineCode30
        {
             get
             {
                return m_EnterpriseTaskOutlineCode30;
             }
             set
             {
                 m_EnterpriseTaskOutlineCode30 = value;
             }
        }
        /// <summary>
        /// Enterprise Text Task Field 1
        /// </summary>
        public string EnterpriseText1
        {
             // Text fields 1 to 40 follow the same rule: each is an independent string with no
             // length limit applied here, and setting one never changes another.
             get
             {
                // Reading a text field never substitutes a default, so a caller that needs empty
                // text instead of null has to handle that itself.
                return m_EnterpriseText1;
             }
             set
             {
                 m_EnterpriseText1 = value;
             }
        }
        /// <summary>
        /// Enterprise Text Task Field 2
        /// </summary>
        public string EnterpriseText2
        {
             get
             {
                return m_EnterpriseText2;
             }
             set
             {
                 m_EnterpriseText2 = value;
             }
        }
        /// <summary>
        /// Enterprise Text Task Field 3
        /// </summary>
        public string EnterpriseText3
        {
             get
             {
                return m_EnterpriseText3;
             }
             set
             {
                 m_EnterpriseText3 = value;
             }
        }
        /// <summary>
        /// Enterprise Text Task Field 4
        /// </summary>
        public string EnterpriseText4
        {
             get
             {
                return m_EnterpriseText4;
             }
             set
             {
                 m_EnterpriseText4 = value;
             }
        }
        /// <summary>
        /// Enterprise Text Task Field 5
        /// </summary>
        public string EnterpriseText5
        {
             get
             {
                return m_EnterpriseText5;
             }
             set
             {
                 m_EnterpriseText5 = value;
             }
        }
        /// <summary>
        /// Enterprise Text Task Field 6
        /// </summary>
        public string EnterpriseText6
        {
             get
             {
                return m_EnterpriseText6;
             }
             set
             {
                 m_EnterpriseText6 = value;
             }
        }
        /// <summary>
        /// Enterprise Text Task Field 7
        /// </summary>
        public string EnterpriseText7
        {
             get
             {
                return m_EnterpriseText7;
             }
             set
             {
                 m_EnterpriseText7 = value;
             }
        }
        /// <summary>
        /// Enterprise Text Task Field 8
        /// </summary>
        public string EnterpriseText8
        {
             get
             {
                return m_EnterpriseText8;
             }
             set
             {
                 m_EnterpriseText8 = value;
             }
        }
        /// <summary>
        /// Enterprise Text Task Field 9
        /// </summary>
        public string EnterpriseText9
        {
             get
             {
                return m_EnterpriseText9;
             }
             set
             {
                 m_EnterpriseText9 = value;
             }
        }
        /// <summary>
        /// Enterprise Text Task Field 10
        /// </summary>
        public string EnterpriseText10
        {
             get
             {
                return m_EnterpriseText10;
             }
             set
             {
                 m_EnterpriseText10 = value;
             }
        }
        /// <summary>
        /// Enterprise Text Task Field 11
        /// </summary>
        public string EnterpriseText11
        {
             get
             {
                return m_EnterpriseText11;
             }
             set
             {
                 m_EnterpriseText11 = value;
             }
        }
        /// <summary>
        /// Enterprise Text Task Field 12
        /// </summary>
        public string EnterpriseText12
        {
             get
             {
                return m_EnterpriseText12;
             }
             set
             {
                 m_EnterpriseText12 = value;
             }
        }
        /// <summary>
        /// Enterprise Text Task Field 13
        /// </summary>
        public string EnterpriseText13
        {
             get
             {
                return m_EnterpriseText13;
             }
             set
             {
                 m_EnterpriseText13 = value;
             }
        }
        /// <summary>
        /// Enterprise Text Task Field 14
        /// </summary>
        public string EnterpriseText14
        {
             get
             {
                return m_EnterpriseText14;
             }
             set
             {
                 m_EnterpriseText14 = value;
             }
        }
        /// <summary>
        /// Enterprise Text Task Field 15
        /// </summary>
        public string EnterpriseText15
        {
             get
             {
                return m_EnterpriseText15;
             }
             set
             {
                 m_EnterpriseText15 = value;
             }
        }
        /// <summary>
        /// Enterprise Text Task Field 16
        /// </summary>
        public string EnterpriseText16
        {
             get
             {
                return m_EnterpriseText16;
             }
             set
             {
                 m_EnterpriseText16 = value;
             }
        }
        /// <summary>
        /// Enterprise Text Task Field 17
        /// </summary>
        public string EnterpriseText17
        {
             get
             {
                return m_EnterpriseText17;
             }
             set
             {
                 m_EnterpriseText17 = value;
             }
        }
        /// <summary>
        /// Enterprise Text Task Field 18
        /// </summary>
        public string EnterpriseText18
        {
             get
             {
                return m_EnterpriseText18;
             }
             set
             {
                 m_EnterpriseText18 = value;
             }
        }
        /// <summary>
        /// Enterprise Text Task Field 19
        /// </summary>
        public string EnterpriseText19
        {
             get
             {
                return m_EnterpriseText19;
             }
             set
             {
                 m_EnterpriseText19 = value;
             }
        }
        /// <summary>
        /// Enterprise Text Task Field 20
        /// </summary>
        public string EnterpriseText20
        {
             get
             {
                return m_EnterpriseText20;
             }
             set
             {
                 m_EnterpriseText20 = value;
             }
        }
        /// <summary>
        /// Enterprise Text Task Field 21
        /// </summary>
        public string EnterpriseText21
        {
             get
             {
                return m_EnterpriseText21;
             }
             set
             {
                 m_EnterpriseText21 = value;
             }
        }
        /// <summary>
        /// Enterprise Text Task Field 22
        /// </summary>
        public string EnterpriseText22
        {
             get
             {
                return m_EnterpriseText22;
             }
             set
             {
                 m_EnterpriseText22 = value;
             }
        }
        /// <summary>
        /// Enterprise Text Task Field 23
        /// </summary>
        public string EnterpriseText23
        {
             get
             {
                return m_EnterpriseText23;
             }
             set
             {
                 m_EnterpriseText23 = value;
             }
        }
        /// <summary>
        /// Enterprise Text Task Field 24
        /// </summary>
        public string EnterpriseText24
        {
             get
             {
                return m_EnterpriseText24;
             }
             set
             {
                 m_EnterpriseText24 = value;
             }
        }
        /// <summary>
        /// Enterprise Text Task Field 25
        /// </summary>
        public string EnterpriseText25
        {
             get
             {
                return m_EnterpriseText25;
             }
             set
             {
                 m_EnterpriseText25 = value;
             }
        }
        /// <summary>
        /// Enterprise Text Task Field 26
        /// </summary>
        public string EnterpriseText26
        {
             get
             {
                return m_EnterpriseText26;
             }
             set
             {
                 m_EnterpriseText26 = value;
             }
        }
        /// <summary>
        /// Enterprise Text Task Field 27
        /// </summary>
        public string EnterpriseText27
        {
             get
             {
                return m_EnterpriseText27;
             }
             set
             {
                 m_EnterpriseText27 = value;
             }
        }
        /// <summary>
        /// Enterprise Text Task Field 28
        /// </summary>
        public string EnterpriseText28
        {
             get
             {
                return m_EnterpriseText28;
             }
             set
             {
                 m_EnterpriseText28 = value;
             }
        }
        /// <summary>
        /// Enterprise Text Task Field 29
        /// </summary>
        public string EnterpriseText29
        {
             get
             {
                return m_EnterpriseText29;
             }
             set
             {
                 m_EnterpriseText29 = value;
             }
        }
        /// <summary>
        /// Enterprise Text Task Field 30
        /// </summary>
        public string EnterpriseText30
        {
             get
             {
                return m_EnterpriseText30;
             }
             set
             {
                 m_EnterpriseText30 = value;
             }
        }
        /// <summary>
        /// Enterprise Text Task Field 31
        /// </summary>
        public string EnterpriseText31
        {
             get
             {
                return m_EnterpriseText31;
             }
             set
             {
                 m_EnterpriseText31 = value;
             }
        }
        /// <summary>
        /// Enterprise Text Task Field 32
        /// </summary>
        public string EnterpriseText32
        {
             get
             {
                return m_EnterpriseText32;
             }
             set
             {
                 m_EnterpriseText32 = value;
             }
        }
        /// <summary>
        /// Enterprise Text Task Field 33
        /// </summary>
        public string EnterpriseText33
        {
             get
             {
                return m_EnterpriseText33;
             }
             set
             {
                 m_EnterpriseText33 = value;
             }
        }
        /// <summary>
        /// Enterprise Text Task Field 34
        /// </summary>
        public string EnterpriseText34
        {
             get
             {
                return m_EnterpriseText34;
             }
             set
             {
                 m_EnterpriseText34 = value;
             }
        }
        /// <summary>
        /// Enterprise Text Task Field 35
        /// </summary>
        public string EnterpriseText35
        {
             get
             {
                return m_EnterpriseText35;
             }
             set
             {
                 m_EnterpriseText35 = value;
             }
        }
        /// <summary>
        /// Enterprise Text Task Field 36
        /// </summary>
        public string EnterpriseText36
        {
             get
             {
                return m_EnterpriseText36;
             }
             set
             {
                 m_EnterpriseText36 = value;
             }
        }
        /// <summary>
        /// Enterprise Text Task Field 37
        /// </summary>
        public string EnterpriseText37
        {
             get
             {
                return m_EnterpriseText37;
             }
             set
             {
                 m_EnterpriseText37 = value;
             }
        }
        /// <summary>
        /// Enterprise Text Task Field 38
        /// </summary>
        public string EnterpriseText38
        {
             get
             {
                return m_EnterpriseText38;
             }
             set
             {
                 m_EnterpriseText38 = value;
             }
        }
        /// <summary>
        /// Enterprise Text Task Field 39
        /// </summary>
        public string EnterpriseText39
        {
             get
             {
                return m_EnterpriseText39;
             }
             set
             {
                 m_EnterpriseText39 = value;
             }
        }
        /// <summary>
        /// Enterprise Text Task Field 40
        /// </summary>
        public string EnterpriseText40
        {
             get
             {
                return m_EnterpriseText40;
             }
             set
             {
                 m_EnterpriseText40 = value;
             }
        }
        /// <summary>
        /// A user-defined cost from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPCost EnterpriseProjectCost1
        {
             // Cost slots run from 1 to 10, and each reads and writes only its own field.
             get
             {
                return m_EnterpriseProjectCost1;
             }
             set
             {
                 // The cost is stored exactly as given; this setter applies no sign, range or
                 // currency check, so any such rule has to be enforced by the caller.
                 m_EnterpriseProjectCost1 = value;
             }
        }
        /// <summary>
        /// A user-defined cost from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPCost EnterpriseProjectCost2
        {
             get
             {
                return m_EnterpriseProjectCost2;
             }
             set
             {
                 m_EnterpriseProjectCost2 = value;
             }
        }
        /// <summary>
        /// A user-defined cost from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPCost EnterpriseProjectCost3
        {
             get
             {
                return m_EnterpriseProjectCost3;
             }
             set
             {
                 m_EnterpriseProjectCost3 = value;
             }
        }
        /// <summary>
        /// A user-defined cost from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPCost EnterpriseProjectCost4
        {
             get
             {
                return m_EnterpriseProjectCost4;
             }
             set
             {
                 m_EnterpriseProjectCost4 = value;
             }
        }
        /// <summary>
        /// A user-defined cost from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPCost EnterpriseProjectCost5
        {
             get
             {
                return m_EnterpriseProjectCost5;
             }
             set
             {
                 m_EnterpriseProjectCost5 = value;
             }
        }
        /// <summary>
        /// A user-defined cost from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPCost EnterpriseProjectCost6
        {
             get
             {
                return m_EnterpriseProjectCost6;
             }
             set
             {
                 m_EnterpriseProjectCost6 = value;
             }
        }
        /// <summary>
        /// A user-defined cost from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPCost EnterpriseProjectCost7
        {
             get
             {
                return m_EnterpriseProjectCost7;
             }
             set
             {
                 m_EnterpriseProjectCost7 = value;
             }
        }
        /// <summary>
        /// A user-defined cost from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPCost EnterpriseProjectCost8
        {
             get
             {
                return m_EnterpriseProjectCost8;
             }
             set
             {
                 m_EnterpriseProjectCost8 = value;
             }
        }
        /// <summary>
        /// A user-defined cost from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPCost EnterpriseProjectCost9
        {
             get
             {
                return m_EnterpriseProjectCost9;
             }
             set
             {
                 m_EnterpriseProjectCost9 = value;
             }
        }
        /// <summary>
        /// A user-defined cost from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPCost EnterpriseProjectCost10
        {
             get
             {
                return m_EnterpriseProjectCost10;
             }
             set
             {
                 m_EnterpriseProjectCost10 = value;
             }
        }
        /// <summary>
        /// A user-defined date from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPDate EnterpriseProjectDate1
        {
             // Date slots run from 1 to 30, each independent of the others.
             get
             {
                return m_EnterpriseProjectDate1;
             }
             set
             {
                 // Each date slot is stored on its own, with no check against the task's other
                 // dates or the other date slots, so any ordering between dates is up to the
                 // caller.
                 m_EnterpriseProjectDate1 = value;
             }
        }
        /// <summary>
        /// A user-defined date from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPDate EnterpriseProjectDate2
        {
             get
             {
                return m_EnterpriseProjectDate2;
             }
             set
             {
                 m_EnterpriseProjectDate2 = value;
             }
        }
        /// <summary>
        /// A user-defined date from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPDate EnterpriseProjectDate3
        {
             get
             {
                return m_EnterpriseProjectDate3;
             }
             set
             {
                 m_EnterpriseProjectDate3 = value;
             }
        }
        /// <summary>
        /// A user-defined date from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPDate EnterpriseProjectDate4
        {
             get
             {
                return m_EnterpriseProjectDate4;
             }
             set
             {
                 m_EnterpriseProjectDate4 = value;
             }
        }
        /// <summary>
        /// A user-defined date from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPDate EnterpriseProjectDate5
        {
             get
             {
                return m_EnterpriseProjectDate5;
             }
             set
             {
                 m_EnterpriseProjectDate5 = value;
             }
        }
        /// <summary>
        /// A user-defined date from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPDate EnterpriseProjectDate6
        {
             get
             {
                return m_EnterpriseProjectDate6;
             }
             set
             {
                 m_EnterpriseProjectDate6 = value;
             }
        }
        /// <summary>
        /// A user-defined date from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPDate EnterpriseProjectDate7
        {
             get
             {
                return m_EnterpriseProjectDate7;
             }
             set
             {
                 m_EnterpriseProjectDate7 = value;
             }
        }
        /// <summary>
        /// A user-defined date from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPDate EnterpriseProjectDate8
        {
             get
             {
                return m_EnterpriseProjectDate8;
             }
             set
             {
                 m_EnterpriseProjectDate8 = value;
             }
        }
        /// <summary>
        /// A user-defined date from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPDate EnterpriseProjectDate9
        {
             get
             {
                return m_EnterpriseProjectDate9;
             }
             set
             {
                 m_EnterpriseProjectDate9 = value;
             }
        }
        /// <summary>
        /// A user-defined date from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPDate EnterpriseProjectDate10
        {
             get
             {
                return m_EnterpriseProjectDate10;
             }
             set
             {
                 m_EnterpriseProjectDate10 = value;
             }
        }
        /// <summary>
        /// A user-defined date from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPDate EnterpriseProjectDate11
        {
             get
             {
                return m_EnterpriseProjectDate11;
             }
             set
             {
                 m_EnterpriseProjectDate11 = value;
             }
        }
        /// <summary>
        /// A user-defined date from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPDate EnterpriseProjectDate12
        {
             get
             {
                return m_EnterpriseProjectDate12;
             }
             set
             {
                 m_EnterpriseProjectDate12 = value;
             }
        }
        /// <summary>
        /// A user-defined date from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPDate EnterpriseProjectDate13
        {
             get
             {
                return m_EnterpriseProjectDate13;
             }
             set
             {
                 m_EnterpriseProjectDate13 = value;
             }
        }
        /// <summary>
        /// A user-defined date from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPDate EnterpriseProjectDate14
        {
             get
             {
                return m_EnterpriseProjectDate14;
             }
             set
             {
                 m_EnterpriseProjectDate14 = value;
             }
        }
        /// <summary>
        /// A user-defined date from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPDate EnterpriseProjectDate15
        {
             get
             {
                return m_EnterpriseProjectDate15;
             }
             set
             {
                 m_EnterpriseProjectDate15 = value;
             }
        }
        /// <summary>
        /// A user-defined date from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPDate EnterpriseProjectDate16
        {
             get
             {
                return m_EnterpriseProjectDate16;
             }
             set
             {
                 m_EnterpriseProjectDate16 = value;
             }
        }
        /// <summary>
        /// A user-defined date from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPDate EnterpriseProjectDate17
        {
             get
             {
                return m_EnterpriseProjectDate17;
             }
             set
             {
                 m_EnterpriseProjectDate17 = value;
             }
        }
        /// <summary>
        /// A user-defined date from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPDate EnterpriseProjectDate18
        {
             get
             {
                return m_EnterpriseProjectDate18;
             }
             set
             {
                 m_EnterpriseProjectDate18 = value;
             }
        }
        /// <summary>
        /// A user-defined date from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPDate EnterpriseProjectDate19
        {
             get
             {
                return m_EnterpriseProjectDate19;
             }
             set
             {
                 m_EnterpriseProjectDate19 = value;
             }
        }
        /// <summary>
        /// A user-defined date from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPDate EnterpriseProjectDate20
        {
             get
             {
                return m_EnterpriseProjectDate20;
             }
             set
             {
                 m_EnterpriseProjectDate20 = value;
             }
        }
        /// <summary>
        /// A user-defined date from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPDate EnterpriseProjectDate21
        {
             get
             {
                return m_EnterpriseProjectDate21;
             }
             set
             {
                 m_EnterpriseProjectDate21 = value;
             }
        }
        /// <summary>
        /// A user-defined date from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPDate EnterpriseProjectDate22
        {
             get
             {
                return m_EnterpriseProjectDate22;
             }
             set
             {
                 m_EnterpriseProjectDate22 = value;
             }
        }
        /// <summary>
        /// A user-defined date from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPDate EnterpriseProjectDate23
        {
             get
             {
                return m_EnterpriseProjectDate23;
             }
             set
             {
                 m_EnterpriseProjectDate23 = value;
             }
        }
        /// <summary>
        /// A user-defined date from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPDate EnterpriseProjectDate24
        {
             get
             {
                return m_EnterpriseProjectDate24;
             }
             set
             {
                 m_EnterpriseProjectDate24 = value;
             }
        }
        /// <summary>
        /// A user-defined date from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPDate EnterpriseProjectDate25
        {
             get
             {
                return m_EnterpriseProjectDate25;
             }
             set
             {
                 m_EnterpriseProjectDate25 = value;
             }
        }
        /// <summary>
        /// A user-defined date from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPDate EnterpriseProjectDate26
        {
             get
             {
                return m_EnterpriseProjectDate26;
             }
             set
             {
                 m_EnterpriseProjectDate26 = value;
             }
        }
        /// <summary>
        /// A user-defined date from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPDate EnterpriseProjectDate27
        {
             get
             {
                return m_EnterpriseProjectDate27;
             }
             set
             {
                 m_EnterpriseProjectDate27 = value;
             }
        }
        /// <summary>
        /// A user-defined date from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPDate EnterpriseProjectDate28
        {
             get
             {
                return m_EnterpriseProjectDate28;
             }
             set
             {
                 m_EnterpriseProjectDate28 = value;
             }
        }
        /// <summary>
        /// A user-defined date from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPDate EnterpriseProjectDate29
        {
             get
             {
                return m_EnterpriseProjectDate29;
             }
             set
             {
                 m_EnterpriseProjectDate29 = value;
             }
        }
        /// <summary>
        /// A user-defined date from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPDate EnterpriseProjectDate30
        {
             get
             {
                return m_EnterpriseProjectDate30;
             }
             set
             {
                 m_EnterpriseProjectDate30 = value;
             }
        }
        /// <summary>
        /// A user-defined duration from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPDuration EnterpriseProjectDuration1
        {
             // Duration slots run from 1 to 10, each independent of the others.
             get
             {
                return m_EnterpriseProjectDuration1;
             }
             set
             {
                 // The duration is stored without any unit conversion or normalisation, so the
                 // value read back is the one that was assigned.
                 m_EnterpriseProjectDuration1 = value;
             }
        }
        /// <summary>
        /// A user-defined duration from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPDuration EnterpriseProjectDuration2
        {
             get
             {
                return m_EnterpriseProjectDuration2;
             }
             set
             {
                 m_EnterpriseProjectDuration2 = value;
             }
        }
        /// <summary>
        /// A user-defined duration from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPDuration EnterpriseProjectDuration3
        {
             get
             {
                return m_EnterpriseProjectDuration3;
             }
             set
             {
                 m_EnterpriseProjectDuration3 = value;
             }
        }
        /// <summary>
        /// A user-defined duration from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPDuration EnterpriseProjectDuration4
        {
             get
             {
                return m_EnterpriseProjectDuration4;
             }
             set
             {
                 m_EnterpriseProjectDuration4 = value;
             }
        }
        /// <summary>
        /// A user-defined duration from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPDuration EnterpriseProjectDuration5
        {
             get
             {
                return m_EnterpriseProjectDuration5;
             }
             set
             {
                 m_EnterpriseProjectDuration5 = value;
             }
        }
        /// <summary>
        /// A user-defined duration from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPDuration EnterpriseProjectDuration6
        {
             get
             {
                return m_EnterpriseProjectDuration6;
             }
             set
             {
                 m_EnterpriseProjectDuration6 = value;
             }
        }
        /// <summary>
        /// A user-defined duration from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPDuration EnterpriseProjectDuration7
        {
             get
             {
                return m_EnterpriseProjectDuration7;
             }
             set
             {
                 m_EnterpriseProjectDuration7 = value;
             }
        }
        /// <summary>
        /// A user-defined duration from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPDuration EnterpriseProjectDuration8
        {
             get
             {
                return m_EnterpriseProjectDuration8;
             }
             set
             {
                 m_EnterpriseProjectDuration8 = value;
             }
        }
        /// <summary>
        /// A user-defined duration from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPDuration EnterpriseProjectDuration9
        {
             get
             {
                return m_EnterpriseProjectDuration9;
             }
             set
             {
                 m_EnterpriseProjectDuration9 = value;
             }
        }
        /// <summary>
        /// A user-defined duration from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPDuration EnterpriseProjectDuration10
        {
             get
             {
                return m_EnterpriseProjectDuration10;
             }
             set
             {
                 m_EnterpriseProjectDuration10 = value;
             }
        }
        /// <summary>
        /// A user-defined flag from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPBool EnterpriseProjectFlag1
        {
             // Flag slots run from 1 to 20, each independent of the others.
             get
             {
                return m_EnterpriseProjectFlag1;
             }
             set
             {
                 // The flag is an MPPBool rather than a bool and is stored as given, with nothing
                 // here deriving it from other fields.
                 m_EnterpriseProjectFlag1 = value;
             }
        }
        /// <summary>
        /// A user-defined flag from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPBool EnterpriseProjectFlag2
        {
             get
             {
                return m_EnterpriseProjectFlag2;
             }
             set
             {
                 m_EnterpriseProjectFlag2 = value;
             }
        }
        /// <summary>
        /// A user-defined flag from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPBool EnterpriseProjectFlag3
        {
             get
             {
                return m_EnterpriseProjectFlag3;
             }
             set
             {
                 m_EnterpriseProjectFlag3 = value;
             }
        }
        /// <summary>
        /// A user-defined flag from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPBool EnterpriseProjectFlag4
        {
             get
             {
                return m_EnterpriseProjectFlag4;
             }
             set
             {
                 m_EnterpriseProjectFlag4 = value;
             }
        }
        /// <summary>
        /// A user-defined flag from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPBool EnterpriseProjectFlag5
        {
             get
             {
                return m_EnterpriseProjectFlag5;
             }
             set
             {
                 m_EnterpriseProjectFlag5 = value;
             }
        }
        /// <summary>
        /// A user-defined flag from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPBool EnterpriseProjectFlag6
        {
             get
             {
                return m_EnterpriseProjectFlag6;
             }
             set
             {
                 m_EnterpriseProjectFlag6 = value;
             }
        }
        /// <summary>
        /// A user-defined flag from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPBool EnterpriseProjectFlag7
        {
             get
             {
                return m_EnterpriseProjectFlag7;
             }
             set
             {
                 m_EnterpriseProjectFlag7 = value;
             }
        }
        /// <summary>
        /// A user-defined flag from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPBool EnterpriseProjectFlag8
        {
             get
             {
                return m_EnterpriseProjectFlag8;
             }
             set
             {
                 m_EnterpriseProjectFlag8 = value;
             }
        }
        /// <summary>
        /// A user-defined flag from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPBool EnterpriseProjectFlag9
        {
             get
             {
                return m_EnterpriseProjectFlag9;
             }
             set
             {
                 m_EnterpriseProjectFlag9 = value;
             }
        }
        /// <summary>
        /// A user-defined flag from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPBool EnterpriseProjectFlag10
        {
             get
             {
                return m_EnterpriseProjectFlag10;
             }
             set
             {
                 m_EnterpriseProjectFlag10 = value;
             }
        }
        /// <summary>
        /// A user-defined flag from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPBool EnterpriseProjectFlag11
        {
             get
             {
                return m_EnterpriseProjectFlag11;
             }
             set
             {
                 m_EnterpriseProjectFlag11 = value;
             }
        }
        /// <summary>
        /// A user-defined flag from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPBool EnterpriseProjectFlag12
        {
             get
             {
                return m_EnterpriseProjectFlag12;
             }
             set
             {
                 m_EnterpriseProjectFlag12 = value;
             }
        }
        /// <summary>
        /// A user-defined flag from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPBool EnterpriseProjectFlag13
        {
             get
             {
                return m_EnterpriseProjectFlag13;
             }
             set
             {
                 m_EnterpriseProjectFlag13 = value;
             }
        }
        /// <summary>
        /// A user-defined flag from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPBool EnterpriseProjectFlag14
        {
             get
             {
                return m_EnterpriseProjectFlag14;
             }
             set
             {
                 m_EnterpriseProjectFlag14 = value;
             }
        }
        /// <summary>
        /// A user-defined flag from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPBool EnterpriseProjectFlag15
        {
             get
             {
                return m_EnterpriseProjectFlag15;
             }
             set
             {
                 m_EnterpriseProjectFlag15 = value;
             }
        }
        /// <summary>
        /// A user-defined flag from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPBool EnterpriseProjectFlag16
        {
             get
             {
                return m_EnterpriseProjectFlag16;
             }
             set
             {
                 m_EnterpriseProjectFlag16 = value;
             }
        }
        /// <summary>
        /// A user-defined flag from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPBool EnterpriseProjectFlag17
        {
             get
             {
                return m_EnterpriseProjectFlag17;
             }
             set
             {
                 m_EnterpriseProjectFlag17 = value;
             }
        }
        /// <summary>
        /// A user-defined flag from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPBool EnterpriseProjectFlag18
        {
             get
             {
                return m_EnterpriseProjectFlag18;
             }
             set
             {
                 m_EnterpriseProjectFlag18 = value;
             }
        }
        /// <summary>
        /// A user-defined flag from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPBool EnterpriseProjectFlag19
        {
             get
             {
                return m_EnterpriseProjectFlag19;
             }
             set
             {
                 m_EnterpriseProjectFlag19 = value;
             }
        }
        /// <summary>
        /// A user-defined flag from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPBool EnterpriseProjectFlag20
        {
             get
             {
                return m_EnterpriseProjectFlag20;
             }
             set
             {
                 m_EnterpriseProjectFlag20 = value;
             }
        }
        /// <summary>
        /// A user-defined number from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPNumber EnterpriseProjectNumber1
        {
             // Number slots run from 1 to 40, each independent of the others.
             get
             {
                return m_EnterpriseProjectNumber1;
             }
             set
             {
                 // The number is stored as given, with no range or rounding applied in this
                 // setter.
                 m_EnterpriseProjectNumber1 = value;
             }
        }
        /// <summary>
        /// A user-defined number from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPNumber EnterpriseProjectNumber2
        {
             get
             {
                return m_EnterpriseProjectNumber2;
             }
             set
             {
                 m_EnterpriseProjectNumber2 = value;
             }
        }
        /// <summary>
        /// A user-defined number from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPNumber EnterpriseProjectNumber3
        {
             get
             {
                return m_EnterpriseProjectNumber3;
             }
             set
             {
                 m_EnterpriseProjectNumber3 = value;
             }
        }
        /// <summary>
        /// A user-defined number from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPNumber EnterpriseProjectNumber4
        {
             get
             {
                return m_EnterpriseProjectNumber4;
             }
             set
             {
                 m_EnterpriseProjectNumber4 = value;
             }
        }
        /// <summary>
        /// A user-defined number from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPNumber EnterpriseProjectNumber5
        {
             get
             {
                return m_EnterpriseProjectNumber5;
             }
             set
             {
                 m_EnterpriseProjectNumber5 = value;
             }
        }
        /// <summary>
        /// A user-defined number from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPNumber EnterpriseProjectNumber6
        {
             get
             {
                return m_EnterpriseProjectNumber6;
             }
             set
             {
                 m_EnterpriseProjectNumber6 = value;
             }
        }
        /// <summary>
        /// A user-defined number from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPNumber EnterpriseProjectNumber7
        {
             get
             {
                return m_EnterpriseProjectNumber7;
             }
             set
             {
                 m_EnterpriseProjectNumber7 = value;
             }
        }
        /// <summary>
        /// A user-defined number from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPNumber EnterpriseProjectNumber8
        {
             get
             {
                return m_EnterpriseProjectNumber8;
             }
             set
             {
                 m_EnterpriseProjectNumber8 = value;
             }
        }
        /// <summary>
        /// A user-defined number from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPNumber EnterpriseProjectNumber9
        {
             get
             {
                return m_EnterpriseProjectNumber9;
             }
             set
             {
                 m_EnterpriseProjectNumber9 = value;
             }
        }
        /// <summary>
        /// A user-defined number from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPNumber EnterpriseProjectNumber10
        {
             get
             {
                return m_EnterpriseProjectNumber10;
             }
             set
             {
                 m_EnterpriseProjectNumber10 = value;
             }
        }
        /// <summary>
        /// A user-defined number from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPNumber EnterpriseProjectNumber11
        {
             get
             {
                return m_EnterpriseProjectNumber11;
             }
             set
             {
                 m_EnterpriseProjectNumber11 = value;
             }
        }
        /// <summary>
        /// A user-defined number from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPNumber EnterpriseProjectNumber12
        {
             get
             {
                return m_EnterpriseProjectNumber12;
             }
             set
             {
                 m_EnterpriseProjectNumber12 = value;
             }
        }
        /// <summary>
        /// A user-defined number from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPNumber EnterpriseProjectNumber13
        {
             get
             {
                return m_EnterpriseProjectNumber13;
             }
             set
             {
                 m_EnterpriseProjectNumber13 = value;
             }
        }
        /// <summary>
        /// A user-defined number from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPNumber EnterpriseProjectNumber14
        {
             get
             {
                return m_EnterpriseProjectNumber14;
             }
             set
             {
                 m_EnterpriseProjectNumber14 = value;
             }
        }
        /// <summary>
        /// A user-defined number from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPNumber EnterpriseProjectNumber15
        {
             get
             {
                return m_EnterpriseProjectNumber15;
             }
             set
             {
                 m_EnterpriseProjectNumber15 = value;
             }
        }
        /// <summary>
        /// A user-defined number from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPNumber EnterpriseProjectNumber16
        {
             get
             {
                return m_EnterpriseProjectNumber16;
             }
             set
             {
                 m_EnterpriseProjectNumber16 = value;
             }
        }
        /// <summary>
        /// A user-defined number from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPNumber EnterpriseProjectNumber17
        {
             get
             {
                return m_EnterpriseProjectNumber17;
             }
             set
             {
                 m_EnterpriseProjectNumber17 = value;
             }
        }
        /// <summary>
        /// A user-defined number from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPNumber EnterpriseProjectNumber18
        {
             get
             {
                return m_EnterpriseProjectNumber18;
             }
             set
             {
                 m_EnterpriseProjectNumber18 = value;
             }
        }
        /// <summary>
        /// A user-defined number from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPNumber EnterpriseProjectNumber19
        {
             get
             {
                return m_EnterpriseProjectNumber19;
             }
             set
             {
                 m_EnterpriseProjectNumber19 = value;
             }
        }
        /// <summary>
        /// A user-defined number from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPNumber EnterpriseProjectNumber20
        {
             get
             {
                return m_EnterpriseProjectNumber20;
             }
             set
             {
                 m_EnterpriseProjectNumber20 = value;
             }
        }
        /// <summary>
        /// A user-defined number from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPNumber EnterpriseProjectNumber21
        {
             get
             {
                return m_EnterpriseProjectNumber21;
             }
             set
             {
                 m_EnterpriseProjectNumber21 = value;
             }
        }
        /// <summary>
        /// A user-defined number from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPNumber EnterpriseProjectNumber22
        {
             get
             {
                return m_EnterpriseProjectNumber22;
             }
             set
             {
                 m_EnterpriseProjectNumber22 = value;
             }
        }
        /// <summary>
        /// A user-defined number from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPNumber EnterpriseProjectNumber23
        {
             get
             {
                return m_EnterpriseProjectNumber23;
             }
             set
             {
                 m_EnterpriseProjectNumber23 = value;
             }
        }
        /// <summary>
        /// A user-defined number from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPNumber EnterpriseProjectNumber24
        {
             get
             {
                return m_EnterpriseProjectNumber24;
             }
             set
             {
                 m_EnterpriseProjectNumber24 = value;
             }
        }
        /// <summary>
        /// A user-defined number from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPNumber EnterpriseProjectNumber25
        {
             get
             {
                return m_EnterpriseProjectNumber25;
             }
             set
             {
                 m_EnterpriseProjectNumber25 = value;
             }
        }
        /// <summary>
        /// A user-defined number from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPNumber EnterpriseProjectNumber26
        {
             get
             {
                return m_EnterpriseProjectNumber26;
             }
             set
             {
                 m_EnterpriseProjectNumber26 = value;
             }
        }
        /// <summary>
        /// A user-defined number from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPNumber EnterpriseProjectNumber27
        {
             get
             {
                return m_EnterpriseProjectNumber27;
             }
             set
             {
                 m_EnterpriseProjectNumber27 = value;
             }
        }
        /// <summary>
        /// A user-defined number from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPNumber EnterpriseProjectNumber28
        {
             get
             {
                return m_EnterpriseProjectNumber28;
             }
             set
             {
                 m_EnterpriseProjectNumber28 = value;
             }
        }
        /// <summary>
        /// A user-defined number from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPNumber EnterpriseProjectNumber29
        {
             get
             {
                return m_EnterpriseProjectNumber29;
             }
             set
             {
                 m_EnterpriseProjectNumber29 = value;
             }
        }
        /// <summary>
        /// A user-defined number from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPNumber EnterpriseProjectNumber30
        {
             get
             {
                return m_EnterpriseProjectNumber30;
             }
             set
             {
                 m_EnterpriseProjectNumber30 = value;
             }
        }
        /// <summary>
        /// A user-defined number from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPNumber EnterpriseProjectNumber31
        {
             get
             {
                return m_EnterpriseProjectNumber31;
             }
             set
             {
                 m_EnterpriseProjectNumber31 = value;
             }
        }
        /// <summary>
        /// A user-defined number from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPNumber EnterpriseProjectNumber32
        {
             get
             {
                return m_EnterpriseProjectNumber32;
             }
             set
             {
                 m_EnterpriseProjectNumber32 = value;
             }
        }
        /// <summary>
        /// A user-defined number from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPNumber EnterpriseProjectNumber33
        {
             get
             {
                return m_EnterpriseProjectNumber33;
             }
             set
             {
                 m_EnterpriseProjectNumber33 = value;
             }
        }
        /// <summary>
        /// A user-defined number from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPNumber EnterpriseProjectNumber34
        {
             get
             {
                return m_EnterpriseProjectNumber34;
             }
             set
             {
                 m_EnterpriseProjectNumber34 = value;
             }
        }
        /// <summary>
        /// A user-defined number from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPNumber EnterpriseProjectNumber35
        {
             get
             {
                return m_EnterpriseProjectNumber35;
             }
             set
             {
                 m_EnterpriseProjectNumber35 = value;
             }
        }
        /// <summary>
        /// A user-defined number from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPNumber EnterpriseProjectNumber36
        {
             get
             {
                return m_EnterpriseProjectNumber36;
             }
             set
             {
                 m_EnterpriseProjectNumber36 = value;
             }
        }
        /// <summary>
        /// A user-defined number from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPNumber EnterpriseProjectNumber37
        {
             get
             {
                return m_EnterpriseProjectNumber37;
             }
             set
             {
                 m_EnterpriseProjectNumber37 = value;
             }
        }
        /// <summary>
        /// A user-defined number from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPNumber EnterpriseProjectNumber38
        {
             get
             {
                return m_EnterpriseProjectNumber38;
             }
             set
             {
                 m_EnterpriseProjectNumber38 = value;
             }
        }
        /// <summary>
        /// A user-defined number from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPNumber EnterpriseProjectNumber39
        {
             get
             {
                return m_EnterpriseProjectNumber39;
             }
             set
             {
                 m_EnterpriseProjectNumber39 = value;
             }
        }
        /// <summary>
        /// A user-defined number from the Enterprise Custom Fields that can be applied to the task
        /// </summary>
        public MPPNumber EnterpriseProjectNumber40
        {
             get
             {
                return m_EnterpriseProjectNumber40;
             }
             set
             {
                 m_EnterpriseProjectNumber40 = value;
             }
        }
        /// <summary>
        /// A user-defined outline code from the Enterprise Custom Fields that can be applied to the project
        /// </summary>
        public string EnterpriseProjectOutlineCode1
        {
             get
             {
                // Project outline codes run from 1 to 13 here, and each number reads and writes
                // its own field only.
                return m_EnterpriseProjectOutlineCode1;
             }
             set
             {
                 // This value is held in this task's own field like every other slot here, so each
                 // task carries its own copy even though the summary speaks of the project.
                 m_EnterpriseProjectOutlineCode1 = value;
             }
        }
        /// <summary>
        /// A user-defined outline code from the Enterprise Custom Fields that can be applied to the project
        /// </summary>
        public string EnterpriseProjectOutlineCode2
        {
             get
             {
                return m_EnterpriseProjectOutlineCode2;
             }
             set
             {
                 m_EnterpriseProjectOutlineCode2 = value;
             }
        }
        /// <summary>
        /// A user-defined outline code from the Enterprise Custom Fields that can be applied to the project
        /// </summary>
        public string EnterpriseProjectOutlineCode3
        {
             get
             {
                return m_EnterpriseProjectOutlineCode3;
             }
             set
             {
                 m_EnterpriseProjectOutlineCode3 = value;
             }
        }
        /// <summary>
        /// A user-defined outline code from the Enterprise Custom Fields that can be applied to the project
        /// </summary>
        public string EnterpriseProjectOutlineCode4
        {
             get
             {
                return m_EnterpriseProjectOutlineCode4;
             }
             set
             {
                 m_EnterpriseProjectOutlineCode4 = value;
             }
        }
        /// <summary>
        /// A user-defined outline code from the Enterprise Custom Fields that can be applied to the project
        /// </summary>
        public string EnterpriseProjectOutlineCode5
        {
             get
             {
                return m_EnterpriseProjectOutlineCode5;
             }
             set
             {
                 m_EnterpriseProjectOutlineCode5 = value;
             }
        }
        /// <summary>
        /// A user-defined outline code from the Enterprise Custom Fields that can be applied to the project
        /// </summary>
        public string EnterpriseProjectOutlineCode6
        {
             get
             {
                return m_EnterpriseProjectOutlineCode6;
             }
             set
             {
                 m_EnterpriseProjectOutlineCode6 = value;
             }
        }
        /// <summary>
        /// A user-defined outline code from the Enterprise Custom Fields that can be applied to the project
        /// </summary>
        public string EnterpriseProjectOutlineCode7
        {
             get
             {
                return m_EnterpriseProjectOutlineCode7;
             }
             set
             {
                 m_EnterpriseProjectOutlineCode7 = value;
             }
        }
        /// <summary>
        /// A user-defined outline code from the Enterprise Custom Fields that can be applied to the project
        /// </summary>
        public string EnterpriseProjectOutlineCode8
        {
             get
             {
                return m_EnterpriseProjectOutlineCode8;
             }
             set
             {
                 m_EnterpriseProjectOutlineCode8 = value;
             }
        }
        /// <summary>
        /// A user-defined outline code from the Enterprise Custom Fields that can be applied to the project
        /// </summary>
        public string EnterpriseProjectOutlineCode9
        {
             get
             {
                return m_EnterpriseProjectOutlineCode9;
             }
             set
             {
                 m_EnterpriseProjectOutlineCode9 = value;
             }
        }
        /// <summary>
        /// A user-defined outline code from the Enterprise Custom Fields that can be applied to the project
        /// </summary>
        public string EnterpriseProjectOutlineCode10
        {
             get
             {
                return m_EnterpriseProjectOutlineCode10;
             }
             set
             {
                 m_EnterpriseProjectOutlineCode10 = value;
             }
        }
        /// <summary>
        /// A user-defined outline code from the Enterprise Custom Fields that can be applied to the project
        /// </summary>
        public string EnterpriseProjectOutlineCode11
        {
             get
             {
                return m_EnterpriseProjectOutlineCode11;
             }
             set
             {
                 m_EnterpriseProjectOutlineCode11 = value;
             }
        }
        /// <summary>
        /// A user-defined outline code from the Enterprise Custom Fields that can be applied to the project
        /// </summary>
        public string EnterpriseProjectOutlineCode12
        {
             get
             {
                return m_EnterpriseProjectOutlineCode12;
             }
             set
             {
                 m_EnterpriseProjectOutlineCode12 = value;
             }
        }
        /// <summary>
        /// A user-defined outline code from the Enterprise Custom Fields that can be applied to the project
        /// </summary>
        public string EnterpriseProjectOutlineCode13
        {
             get
             {
                return m_EnterpriseProjectOutlineCode13;
             }
             set
             {
                 m_EnterpriseProjectOutlineCode13 = value;
             }
        }
    }
}
