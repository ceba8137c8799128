/*
 * Holds the data being edited and the current step of a state flow, and hands every move (next,
 * previous, by name, by id) to the Navigator given at construction. The current state is filled in
 * lazily: it stays null until a move or a read of CurrentState, and the first read asks the
 * navigator for its first state. Saving data or raising the update event marks the data dirty, and
 * nothing in this class clears that flag.
 */
using System;
using IXREFEN.ALRAVIA.Controllers;
using IXREFEN.ALRAVIA.WinUI.Forms;
namespace IXREFEN.ALRAVIA.Controllers
{
    /// <summary>
    /// Base controller for the framework.
    /// Encapsulates the handling of all user interface state transitions.
    /// </summary>
    public abstract class BaseController
    {
        #region Instance variables
        /// <summary>
        /// The current state, e.g. current step in wizard or the initial step
        /// </summary>
        private State m_state;
        private Object m_data;     // the data the controller controls
        private bool m_isDataDirty;          // whether data has been modified
        private Navigator m_navigator;       // the navigator doing the steering..
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor for BaseController
        /// </summary>
        /// <param name="navigator">the navigator controlling the flow</param>
        protected BaseController(Object data, Navigator navigator)
        {
            m_data = data;
            m_navigator = navigator;
        }
        #endregion

        #region Properties
        protected Navigator Navigator
        {
            get { return m_navigator; }
        }
        public State CurrentState
        {
            get
            {
                // get the current state or the first if current undefined
                if (m_state == null)
                {
                    // The first read fills in the navigator's first state and keeps it, so later
                    // reads return the same object until a Goto method replaces it.
                    m_state = m_navigator.GetFirstState();
                }
                return m_state;
            }
        }
        public Object Data
        {
            get { return m_data; }
        }
        //readonly property only
        public bool IsDataDirty
        {
            get { return m_isDataDirty; }
        }
        #endregion

        #region Instance methods
        /// <summary>
        /// Stores the data that the user has entered.
        /// </summary>
        /// <param name="Data">Dataset representing the data to store</param>
        public void SaveData(Object Data)
        {
            m_data = Data;
            // Replaces the data object rather than merging into it, and marks it dirty even when
            // the same object is passed back.
            m_isDataDirty = true;
        }

        /// <summary>
        /// Navigates to the next state
        /// </summary>
        public void GotoNextState()
        {
            // This reads the field rather than CurrentState, so if no state has been read or set
            // yet, the navigator receives null.
            m_state = m_navigator.GetNextState(m_state);
        }

        /// <summary>
        /// Navigates to the previous state
        /// </summary>
        public void GotoPreviousState()
        {
            m_state = m_navigator.GetPreviousState(m_state);
        }

        /// <summary>
        /// Navigator to a specific state
        /// </summary>
        /// <param name="stateName">name of the state defined in the xml</param>
        public void GotoState(String stateName)
        {
            // Lookups by name or id store whatever the navigator returns; if that is null, the
            // next CurrentState read falls back to the first state.
            m_state = m_navigator.GetStateByName(stateName);
        }
        public void GotoState(int stateId)
        {
            m_state = m_navigator.GetStateById(stateId);
        }
        #endregion

        public void OnControllerDataUpdated(ControllerDataUpdatedArgs e)
        {
            // Handlers run before the data is marked dirty, so during this call they still see the
            // IsDataDirty value from before the update.
            if (this.ControllerDataUpdated != null)
                this.ControllerDataUpdated(this, e);
            m_isDataDirty = true;
        }
        public event DelegateControllerDataUpdated ControllerDataUpdated;
    }
}
