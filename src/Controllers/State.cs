/*
 * Models one step in a sequence, linked to the steps before and after it by ID. A value of -1 in
 * either link means there is no neighbour on that side, which makes the step first or last.
 */
namespace IXREFEN.ALRAVIA.Controllers
{
    public class State
    {
        private string m_name;
        private int m_stateId = -1;
        private int m_nextStateId = -1;
        private int m_previousStateId = -1;        

        /// <summary>
        /// Arguments come in previous-then-next order, so State(2, name, 1, -1) is a last step that
        /// follows step 1.
        /// </summary>
        public State(int stateId, string name, int previousStateId, int nextStateId)
        {
            m_stateId = stateId;
            m_name = name;
            m_nextStateId = nextStateId;
            m_previousStateId = previousStateId;            
        }

        public int ID {
            get { return m_stateId; }
        }

        public string Name {
            get { return m_name; }
        }
         

        /// <summary>
        /// Links can be changed after construction, while ID and Name stay fixed.
        /// </summary>
        public int NextStateId {
            get { return m_nextStateId; }
            set { m_nextStateId = value; }
        }

        public int PreviousStateId {
            get { return m_previousStateId; }
            set { m_previousStateId = value; }
        }

        public bool IsFirst {
            get{
                if(m_previousStateId == -1)                
                    return true;
                else
                    return false;
            }
        }

        public bool IsLast {
            get {
                if(m_nextStateId == -1)
                    return true;
                else
                    return false;
            }
        }
}
}
