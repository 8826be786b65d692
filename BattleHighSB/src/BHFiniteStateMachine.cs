/*
 * Keeps integer-numbered states for an owner object and runs the owner's methods when states are
 * entered, left or updated. The methods are found by name through reflection on the owner's type.
 * Each state keeps a six-slot object array of MethodInfo and argument arrays. ChangeState runs the
 * old state's close method, switches the state, then runs the new state's open method. Update runs
 * the current state's update method. Any missing state or method slot is skipped without error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace BattleHighSB
{
    public class BHFiniteStateMachine{
        //indexes of elements in the objects[] returned by stateDictionary 
        private const int OPEN_FUNC = 0;   
        private const int OPEN_ARGS = 1;
        private const int CLOSE_FUNC = 2;
        private const int CLOSE_ARGS = 3;
        private const int UPDATE_FUNC = 4;
        private const int UPDATE_ARGS = 5;

        private string id;
        public string ID
        { get { return id; } }

        private object owner;
        public object Owner
        { get { return owner; } }

        List<int> states = new List<int>();
        Dictionary<int, object[]> stateDictionary = new Dictionary<int, object[]>();

        /// <summary>
        /// -1 means no state has been entered yet, so the close step of the first ChangeState finds
        /// nothing to run unless -1 was added as a state.
        /// </summary>
        private int currentState = -1;
        public int State
        { get { return currentState; } }

        public BHFiniteStateMachine(string id, object owner){
            this.id = id;
            this.owner = owner;
        }

        public void AddState(int number){
            // A number that is already present keeps its array, so a later overload call
            // overwrites only the slots it sets.
            if (!stateDictionary.Keys.Contains(number)){
                stateDictionary.Add(number, 
                    new object[6]);
            }
        }
        public void AddState(int number, String openFunc, String closeFunc, String updateFunc){
            AddState(number);
            // GetMethod(string) searches public methods only. A name it cannot find gives null,
            // and PerformFunction then skips that slot.
            stateDictionary[number][OPEN_FUNC] = owner.GetType().GetMethod(openFunc);
            stateDictionary[number][CLOSE_FUNC] = owner.GetType().GetMethod(closeFunc);
            stateDictionary[number][UPDATE_FUNC] = owner.GetType().GetMethod(updateFunc);
        }
        public void AddState(int number, String openFunc, object[] openArgs,
                                         String closeFunc, object[] closeArgs,
                                         String updateFunc, object[] updateArgs){
            // This overload leaves the argument slots null, and Invoke with null arguments suits
            // methods that take no parameters.
            AddState(number, openFunc, closeFunc, updateFunc);
            stateDictionary[number][OPEN_ARGS] = openArgs;
            stateDictionary[number][CLOSE_ARGS] = closeArgs;
            stateDictionary[number][UPDATE_ARGS] = updateArgs;
        }

        /// <summary>
        /// The close method runs while currentState still holds the old state. Changing to the same
        /// number runs its close method and then its open method.
        /// </summary>
        public void ChangeState(int newState){
            PerformFunction(CLOSE_FUNC, CLOSE_ARGS);
            currentState = newState;
            PerformFunction(OPEN_FUNC, OPEN_ARGS);
        }

        public void Update(){
            PerformFunction(UPDATE_FUNC, UPDATE_ARGS);
        }

        private bool PerformFunction(int funcIndex, int argIndex){
            // This returns true only when the current state is registered and the requested method
            // slot is filled.
            if (stateDictionary.Keys.Contains(currentState) && stateDictionary[currentState][funcIndex] != null){
                ((MethodInfo)stateDictionary[currentState][funcIndex]).Invoke(owner, 
                    (object[])stateDictionary[currentState][argIndex]);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Clears the states of the finite state machine.
        /// </summary>
        public void Clear(){
            // currentState is not reset, so Update and ChangeState do nothing until states are
            // added again.
            stateDictionary.Clear();
        }
    }
}
