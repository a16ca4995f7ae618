/*
 * BTool ties a toolbar button to a BToolType and registers itself in a static BToolCollection
 * keyed by that type. A newer tool of the same type replaces the older one there. Enabling or
 * disabling a tool shows or hides its button and then recomputes the shared Separator, which stays
 * visible only while some registered tool is enabled. Clearing a handler disables the tool, and
 * ClearAllHandlers does this for every registered tool; PushState and PopState hand off to
 * BToolHelp.
 */
using System;
using System.Windows.Forms;

namespace com.bratanix
{
    public class BTool
    {
        EventHandler m_Handler;
        BToolType m_Type;
        ToolBarButton m_Button;

        /// <summary>
        /// Set by the hosting code. While it is null, the Enabled setter skips the separator
        /// recalculation.
        /// </summary>
        public static ToolBarButton Separator;
        static BToolCollection m_All;

        public BTool( ToolBarButton b, BToolType t )
        {
            m_Button = b;
            m_Type = t;
            if( m_All == null )
                m_All = new BToolCollection();
            // Assigning by type overwrites any earlier tool registered for the same type.
            m_All[t] = this;
        }

        ~BTool()
        {
            // The removal happens only if this instance is still the registered one, so collecting
            // a replaced tool does not unregister its successor.
            if( BTool.All[Type] == this )
                BTool.All.Remove( Type );
        }

        public bool Enabled
        {
            get
            {
                if( m_Button != null )
                    return m_Button.Enabled;
                else
                    return false;
            }
            set
            {
                if( m_Button != null )
                {
                    try
                    {
                        // Visibility follows Enabled, so a disabled button is also hidden from the
                        // toolbar.
                        if( m_Button.Visible != value )
                            m_Button.Visible = value;
                        if( m_Button.Enabled != value )
                            m_Button.Enabled = value;
                    }
                    catch( Exception ex )
                    {
                        MessageBox.Show( ex.ToString() );
                    }
                }

                if( BTool.Separator != null && BTool.All != null )
                {
                    bool visibleFlag = false;

                    // A tool with no button reads as disabled, so it never keeps the separator
                    // visible.
                    foreach( BTool t in BTool.All )
                    {
                        if( t.Enabled )
                        {
                            visibleFlag = true;
                            break;
                        }
                    }

                    if( BTool.Separator.Visible != visibleFlag ||
                        BTool.Separator.Enabled != visibleFlag )
                        BTool.Separator.Visible = BTool.Separator.Enabled = visibleFlag;
                }
            }
        }

        public EventHandler Handler
        {
            get
            {
                return m_Handler;
            }
            set
            {
                m_Handler = value;
                // Removing the handler also disables and hides the button, so the tool cannot be
                // clicked without an action.
                if( value == null )
                    Enabled = false;
            }
        }

        public BToolType Type
        {
            get
            {
                return m_Type;
            }
        }

        public static BToolCollection All
        {
            get
            {
                return m_All;
            }
        }

        public ToolBarButton Button
        {
            get
            {
                return m_Button;
            }
        }

        /// <summary>
        /// Every registered tool ends up disabled, and the separator is hidden after the last one
        /// is disabled.
        /// </summary>
        public static void ClearAllHandlers()
        {
            foreach( BTool t in BTool.All )
            {
                t.Handler = null;
            }
        }

        public static void PushState()
        {
            BToolHelp.PushState();
        }

        public static void PopState()
        {
            BToolHelp.PopState();
        }
    }
}
