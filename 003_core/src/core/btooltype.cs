/*
 * Names the toolbar buttons, keeps them in the order they were added, and saves and restores their
 * handlers and enabled states. Each alias shares the value of one of the twelve base members, so
 * any alias reads and writes the same BToolCollection entry as its base. BToolHelp keeps a stack
 * of snapshots, and each PopState restores the most recent PushState.
 */
using System;
using System.Collections;

namespace com.bratanix
{
    // The twelve toolbar buttons that Form1 registers; the other names are the
    // spellings the forms use, each joined to the button its handler acts as.
    public enum BToolType
    {
        Left, Right, Back, Fore, Find, Mat, OK, Cancel, RTest, Text, Drop, Print,
        /// <summary>
        /// Each alias equals its base member, so Save, Green and OK are one key, and a switch
        /// cannot list two of them as separate cases.
        /// </summary>
        Ok = OK, Save = OK, Green = OK, MDSel = OK, F8ListI = OK, Record4 = OK, RIGHT = OK, ENTER = OK,
        Prev = Cancel, CLOSE = Cancel, Record3 = Cancel, Red = Cancel, MDUnSel = Cancel, F8ListO = Cancel, Change = Cancel,
        PEOPLE_NEXT = Fore, PEOPLE_PREV = Back, Plus = Fore, Minus = Back,
        F3 = Find, Refresh = Find, Add = Find,
        Delete = Drop, OrderOK = RTest,
        AddNew = Mat, VisitInsert = Mat, F10 = Mat
    }

    public class BToolCollection : IEnumerable
    {
        Hashtable m_Tools = new Hashtable();
        ArrayList m_Order = new ArrayList();

        public BTool this[BToolType t]
        {
            get { return (BTool)m_Tools[t]; }
            set
            {
                // Only a new key is added to the order list, so assigning a tool again keeps its
                // first position.
                if( !m_Tools.ContainsKey( t ) )
                    m_Order.Add( t );
                m_Tools[t] = value;
            }
        }

        public void Remove( BToolType t )
        {
            m_Tools.Remove( t );
            m_Order.Remove( t );
        }

        public IEnumerator GetEnumerator()
        {
            // The enumerator walks a fresh list, so tools can be set or removed during a foreach
            // without invalidating it.
            ArrayList l = new ArrayList();
            foreach( BToolType t in m_Order )
                l.Add( m_Tools[t] );
            return l.GetEnumerator();
        }
    }

    // Saves and restores every tool's handler and enabled state.
    public class BToolHelp
    {
        static Stack m_States = new Stack();

        public static void PushState()
        {
            Hashtable state = new Hashtable();
            // Tools are keyed by reference. An empty snapshot is still pushed when there are no
            // tools, so later pops stay paired with pushes.
            if( BTool.All != null )
                foreach( BTool t in BTool.All )
                    state[t] = new object[] { t.Handler, t.Enabled };
            m_States.Push( state );
        }

        public static void PopState()
        {
            // Popping with no saved snapshot does nothing instead of throwing.
            if( m_States.Count == 0 )
                return;
            Hashtable state = (Hashtable)m_States.Pop();
            foreach( DictionaryEntry e in state )
            {
                BTool t = (BTool)e.Key;
                object[] v = (object[])e.Value;
                t.Handler = (EventHandler)v[0];
                t.Enabled = (bool)v[1];
            }
        }
    }
}
