// Stand-in for Office's command bars (Microsoft.Office.Core, office.dll): the bars of an explorer
// window, their popups and buttons, kept in memory. The stand-in host shows them as menus and
// raises a button's Click through Execute().
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace Microsoft.Office.Core
{
    public enum MsoBarPosition
    {
        msoBarLeft = 0, msoBarTop = 1, msoBarRight = 2, msoBarBottom = 3, msoBarFloating = 4, msoBarPopup = 5, msoBarMenuBar = 6
    }

    public enum MsoControlType
    {
        msoControlCustom = 0, msoControlButton = 1, msoControlEdit = 2, msoControlDropdown = 3, msoControlComboBox = 4, msoControlPopup = 10
    }

    public enum MsoButtonStyle
    {
        msoButtonAutomatic = 0, msoButtonIcon = 1, msoButtonCaption = 2, msoButtonIconAndCaption = 3
    }

    public enum MsoButtonState
    {
        msoButtonUp = 0, msoButtonDown = -1, msoButtonMixed = 2
    }

    public delegate void _CommandBarButtonEvents_ClickEventHandler(CommandBarButton Ctrl, ref bool CancelDefault);
    public delegate void _CommandBarsEvents_OnUpdateEventHandler();

    /// <summary>The command bars of a window; OnUpdate fires after any change to a bar or control</summary>
    public class CommandBars : IEnumerable
    {
        internal readonly List<CommandBar> m_list = new List<CommandBar>();

        public event _CommandBarsEvents_OnUpdateEventHandler OnUpdate;

        public int Count { get { return m_list.Count; } }

        /// <summary>By name or 1-based index</summary>
        public CommandBar this[object Index]
        {
            get
            {
                if (Index is string)
                {
                    foreach (CommandBar bar in m_list)
                    {
                        if (string.Equals(bar.Name, (string)Index, StringComparison.OrdinalIgnoreCase))
                        {
                            return bar;
                        }
                    }
                    throw new ArgumentException("Invalid procedure call or argument");
                }
                return m_list[Convert.ToInt32(Index, CultureInfo.InvariantCulture) - 1];
            }
        }

        public CommandBar Add(object Name, object Position, object MenuBar, object Temporary)
        {
            CommandBar bar = new CommandBar(this, Given(Name) ? Convert.ToString(Name, CultureInfo.InvariantCulture) : "Custom " + (m_list.Count + 1),
                Given(Position) ? (MsoBarPosition)Convert.ToInt32(Position, CultureInfo.InvariantCulture) : MsoBarPosition.msoBarFloating);
            m_list.Add(bar);
            Changed();
            return bar;
        }

        /// <summary>The first control of all bars (searched with their popups) that fits the given criteria</summary>
        public CommandBarControl FindControl(object Type, object Id, object Tag, object Visible)
        {
            foreach (CommandBar bar in m_list)
            {
                CommandBarControl found = bar.Controls.Find(Type, Id, Tag, Visible, true);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public IEnumerator GetEnumerator()
        {
            return new List<CommandBar>(m_list).GetEnumerator();
        }

        internal void Changed()
        {
            _CommandBarsEvents_OnUpdateEventHandler handler = OnUpdate;
            if (handler != null)
            {
                handler();
            }
        }

        internal static bool Given(object value)
        {
            return value != null && !(value is Missing) && value != Type.Missing;
        }
    }

    /// <summary>A command bar (toolbar, menu bar or a popup's menu)</summary>
    public class CommandBar
    {
        private readonly CommandBars m_bars;
        private readonly CommandBarControls m_controls;
        private bool m_visible;
        private bool m_enabled = true;

        internal CommandBar(CommandBars bars, string name, MsoBarPosition position)
        {
            m_bars = bars;
            Name = name;
            Position = position;
            m_controls = new CommandBarControls(this);
        }

        internal CommandBars Bars { get { return m_bars; } }

        public string Name { get; set; }
        public MsoBarPosition Position { get; set; }
        public CommandBarControls Controls { get { return m_controls; } }
        public bool Visible { get { return m_visible; } set { m_visible = value; m_bars.Changed(); } }
        public bool Enabled { get { return m_enabled; } set { m_enabled = value; m_bars.Changed(); } }

        public CommandBarControl FindControl(object Type, object Id, object Tag, object Visible, object Recursive)
        {
            bool recursive = Recursive is bool && (bool)Recursive;
            return m_controls.Find(Type, Id, Tag, Visible, recursive);
        }

        public void Delete()
        {
            m_bars.m_list.Remove(this);
            m_bars.Changed();
        }
    }

    /// <summary>The controls of a command bar</summary>
    public class CommandBarControls : IEnumerable
    {
        private readonly CommandBar m_parent;
        internal readonly List<CommandBarControl> m_list = new List<CommandBarControl>();

        internal CommandBarControls(CommandBar parent)
        {
            m_parent = parent;
        }

        public CommandBar Parent { get { return m_parent; } }
        public int Count { get { return m_list.Count; } }

        public CommandBarControl this[object Index]
        {
            get { return m_list[Convert.ToInt32(Index, CultureInfo.InvariantCulture) - 1]; }
        }

        /// <summary>A new control: a CommandBarPopup for msoControlPopup, else a CommandBarButton</summary>
        public CommandBarControl Add(object Type, object Id, object Parameter, object Before, object Temporary)
        {
            MsoControlType type = CommandBars.Given(Type) ? (MsoControlType)Convert.ToInt32(Type, CultureInfo.InvariantCulture) : MsoControlType.msoControlButton;
            CommandBarControl control;
            if (type == MsoControlType.msoControlPopup)
            {
                control = new CommandBarPopup(m_parent);
            }
            else
            {
                control = new CommandBarButton(m_parent);
            }
            control.Type = type;
            control.Id = CommandBars.Given(Id) ? Convert.ToInt32(Id, CultureInfo.InvariantCulture) : 1;
            control.Parameter = CommandBars.Given(Parameter) ? Convert.ToString(Parameter, CultureInfo.InvariantCulture) : "";
            int before = CommandBars.Given(Before) ? Convert.ToInt32(Before, CultureInfo.InvariantCulture) - 1 : m_list.Count;
            m_list.Insert(Math.Max(0, Math.Min(before, m_list.Count)), control);
            m_parent.Bars.Changed();
            return control;
        }

        internal CommandBarControl Find(object Type, object Id, object Tag, object Visible, bool recursive)
        {
            foreach (CommandBarControl control in m_list)
            {
                if (control.Fits(Type, Id, Tag, Visible))
                {
                    return control;
                }
            }
            if (recursive)
            {
                foreach (CommandBarControl control in m_list)
                {
                    CommandBarPopup popup = control as CommandBarPopup;
                    if (popup != null)
                    {
                        CommandBarControl found = popup.Controls.Find(Type, Id, Tag, Visible, true);
                        if (found != null)
                        {
                            return found;
                        }
                    }
                }
            }
            return null;
        }

        public IEnumerator GetEnumerator()
        {
            return new List<CommandBarControl>(m_list).GetEnumerator();
        }
    }

    /// <summary>What popups and buttons share</summary>
    public abstract class CommandBarControl
    {
        private readonly CommandBar m_parent;
        private string m_caption = "";
        private string m_tag = "";
        private string m_tooltipText = "";
        private bool m_beginGroup;
        private bool m_enabled = true;
        private bool m_visible = true;

        internal CommandBarControl(CommandBar parent)
        {
            m_parent = parent;
        }

        public CommandBar Parent { get { return m_parent; } }
        public MsoControlType Type { get; internal set; }
        public int Id { get; internal set; }
        public string Parameter { get; set; }
        public string Caption { get { return m_caption; } set { m_caption = value; Changed(); } }
        public string Tag { get { return m_tag; } set { m_tag = value; Changed(); } }
        public string TooltipText { get { return m_tooltipText; } set { m_tooltipText = value; Changed(); } }
        public bool BeginGroup { get { return m_beginGroup; } set { m_beginGroup = value; Changed(); } }
        public bool Enabled { get { return m_enabled; } set { m_enabled = value; Changed(); } }
        public bool Visible { get { return m_visible; } set { m_visible = value; Changed(); } }

        public void Delete(object Temporary)
        {
            m_parent.Controls.m_list.Remove(this);
            Changed();
        }

        internal void Changed()
        {
            m_parent.Bars.Changed();
        }

        internal bool Fits(object type, object id, object tag, object visible)
        {
            if (CommandBars.Given(type) && Convert.ToInt32(type, CultureInfo.InvariantCulture) != (int)Type)
            {
                return false;
            }
            if (CommandBars.Given(id) && Convert.ToInt32(id, CultureInfo.InvariantCulture) != Id)
            {
                return false;
            }
            if (CommandBars.Given(tag) && !string.Equals(Convert.ToString(tag, CultureInfo.InvariantCulture), Tag, StringComparison.Ordinal))
            {
                return false;
            }
            if (CommandBars.Given(visible) && Convert.ToBoolean(visible, CultureInfo.InvariantCulture) && !Visible)
            {
                return false;
            }
            return true;
        }
    }

    /// <summary>A popup (submenu): its own command bar holds its controls</summary>
    public class CommandBarPopup : CommandBarControl
    {
        private readonly CommandBar m_commandBar;

        internal CommandBarPopup(CommandBar parent) : base(parent)
        {
            m_commandBar = new CommandBar(parent.Bars, "", MsoBarPosition.msoBarPopup);
        }

        public CommandBar CommandBar { get { return m_commandBar; } }
        public CommandBarControls Controls { get { return m_commandBar.Controls; } }
    }

    /// <summary>A button; Execute() raises Click as a user's click does</summary>
    public class CommandBarButton : CommandBarControl
    {
        private MsoButtonState m_state = MsoButtonState.msoButtonUp;
        private MsoButtonStyle m_style = MsoButtonStyle.msoButtonAutomatic;

        internal CommandBarButton(CommandBar parent) : base(parent)
        {
        }

        public event _CommandBarButtonEvents_ClickEventHandler Click;

        public MsoButtonStyle Style { get { return m_style; } set { m_style = value; Changed(); } }
        public MsoButtonState State { get { return m_state; } set { m_state = value; Changed(); } }
        public stdole.IPictureDisp Picture { get; set; }
        public stdole.IPictureDisp Mask { get; set; }

        /// <summary>Raises Click with this button; true when a handler cancelled the default action</summary>
        public bool Execute()
        {
            bool cancelDefault = false;
            _CommandBarButtonEvents_ClickEventHandler handler = Click;
            if (handler != null)
            {
                handler(this, ref cancelDefault);
            }
            return cancelDefault;
        }
    }
}
