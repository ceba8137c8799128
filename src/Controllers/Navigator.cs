/*
 * Keeps State objects in a Hashtable keyed by name and walks them as a graph, resolving a state's
 * NextStateId or PreviousStateId by scanning every stored state for a matching ID.
 */
using System;
using System.Collections;

namespace IXREFEN.ALRAVIA.Controllers
{
	public class Navigator
	{
		private Hashtable m_statesTable = new Hashtable();

		public Navigator()
		{
		}

		public void AddState(State state)
		{
			// Hashtable.Add throws if a state with the same Name is already stored.
			this.m_statesTable.Add(state.Name, state);
		}

		public State GetNextState(State currentState)
		{
			return GetStateById(currentState.NextStateId);
		}

		public State GetPreviousState(State currentState)
		{
			return GetStateById(currentState.PreviousStateId);
		}

		public State GetStateByName(string stateName)
		{
			return (State) this.m_statesTable[stateName];
		}

		public State GetStateById(int stateId)
		{
			// Linear scan in unspecified Hashtable order, so states sharing an ID may return
			// either; null when none matches.
			IDictionaryEnumerator enumerator = m_statesTable.GetEnumerator();
			State state = null;
			while (enumerator.MoveNext())
			{
				state = (State) enumerator.Value;
				if (state.ID == stateId)
					return state;
			}
			return null;
		}

		public State GetFirstState()
		{
			IDictionaryEnumerator enumerator = m_statesTable.GetEnumerator();
			State state = null;
			while (enumerator.MoveNext())
			{
				state = (State) enumerator.Value;
				if (state.IsFirst)
					return state;
			}
			// An empty table or no IsFirst state raises the exception.
			if (state == null || !state.IsFirst)
				throw new ApplicationException(" Initial state not defined in graph navigator!");			
			return state;
		}
	}
}
