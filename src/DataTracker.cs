/*
 * Collects play-session events as a tree of timed stamps under a single lazily created instance.
 * Callers take the root, open sub-stamps, set attributes and close them. When the instance is
 * finalized, the root is closed and the whole tree is written to XML. Only the root and atomic
 * events are closed automatically; a stamp that is never closed writes the default DateTime as its
 * end time, which prints as midnight.
 */
using System.Collections.Generic;
using System.Xml;
using System;

public class DataTracker
{

    private static DataTracker m_Instance = null;

    /// <summary>
    /// The private constructor means the only way to get an instance is Instance().
    /// </summary>
    private DataTracker()
    {
    }

    /// <summary>
    /// The root is created together with the instance, so its start time is the first call to
    /// Instance().
    /// </summary>
    Stamp m_Root = new Stamp("Root");

    public Stamp GetRoot()
    {
        return m_Root;
    }

    /// <summary>
    /// Closes the root stamp and writes the whole tree to a time-stamped file in the working folder.
    /// </summary>
    ~DataTracker()
    {
        // The finalizer runs at garbage collection or process shutdown, so the file is written at
        // that point and not at any call the game makes.
        string filepath = String.Format("playdata-{0:yyyy-MM-dd_hh-mm-ss-tt}.xml", System.DateTime.Now);
        m_Root.Close();
        using (XmlTextWriter writer = new XmlTextWriter(filepath, System.Text.Encoding.UTF8))
        {
            writer.Formatting = Formatting.Indented;
            m_Root.WriteOut(writer);
        }
    }
    
    public static DataTracker Instance()
    {
        if( m_Instance == null )
        {
            m_Instance = new DataTracker();
        }
        return m_Instance;
    }

    public class Stamp
    {
        private bool m_Closed = false;
        private Stamp m_Parent = null;
        private DateTime m_Created;
        private DateTime m_Ended;

        private string m_Event;
        private SortedDictionary<string, string> m_Attributes = new SortedDictionary<string, string>();
        
        private List<Stamp> m_SubStamps = new List<Stamp>();

        public Stamp(string a_Event)
        {
            m_Event = a_Event;
            m_Created = System.DateTime.Now;
        }

        /// <summary>
        /// The new child starts open and is appended after its earlier siblings, so output keeps
        /// the order of creation.
        /// </summary>
        public Stamp StartSubStamp(string a_Event)
        {
            Stamp substamp = new Stamp(a_Event);
            m_SubStamps.Add(substamp);
            substamp.m_Parent = this;
            return substamp;
        }

        /// <summary>
        /// The stamp is closed on creation, so its start and end times are moments apart.
        /// </summary>
        public Stamp AtomicEvent(string a_Event)
        {
            Stamp substamp = new Stamp(a_Event);
            substamp.Close();
            m_SubStamps.Add(substamp);
            substamp.m_Parent = this;
            return substamp;
        }

        /// <summary>
        /// Calling Close again moves the end time to the later call.
        /// </summary>
        public void Close()
        {
            m_Closed = true;
            m_Ended = System.DateTime.Now;
        }

        /// <summary>
        /// A repeated key keeps the last value. Because the dictionary is sorted, attributes are
        /// written in key order.
        /// </summary>
        public void SetAttribute(string a_Attribute, string a_Value)
        {
            if (m_Attributes.ContainsKey(a_Attribute))
            {
                m_Attributes[a_Attribute] = a_Value;
            }
            else
            {
                m_Attributes.Add(a_Attribute, a_Value);
            }
        }

        /// <summary>
        /// Writes this stamp and its children depth-first as nested Stamp elements. Times use a
        /// 12-hour clock with AM/PM.
        /// </summary>
        public void WriteOut(XmlTextWriter a_Writer)
        {
            a_Writer.WriteStartElement("Stamp"); //add stamp branch 
            a_Writer.WriteAttributeString("StartTime", String.Format("{0:hh:mm:ss tt}", m_Created));
            a_Writer.WriteAttributeString("EndTime", String.Format("{0:hh:mm:ss tt}", m_Ended ));
            a_Writer.WriteAttributeString("Event", m_Event);

            foreach (KeyValuePair <string, string> attribute in m_Attributes)
            {
                a_Writer.WriteAttributeString(attribute.Key, attribute.Value);
            }

            // Children are written inside this element, which nests the XML depth-first.
            foreach (Stamp substamp in m_SubStamps)
            {
                substamp.WriteOut(a_Writer);
            }
            a_Writer.WriteEndElement();
        }
    }
}
