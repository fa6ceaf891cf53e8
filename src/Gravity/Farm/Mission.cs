/*
 * Tracks one KPI-driven mission whose ID, state and progress live in the wrapped IMissionMessage,
 * so every change here goes straight into that message. ObjectiveManager feeds it events through
 * ReceiveEvent and checks Completed after each one. Once Completed holds, the manager calls
 * OnComplete, which sets the state and raises MissionCompleted.
 */
using System;
using System.Reflection;

namespace Gravity.Farm
{
    public class Mission : IObjective
    {
        public event Action MissionCompleted;

        public int MissionID
        {
            get { return message.MissionID; }
            set { message.MissionID = value; }
        }

        public MissionState State
        {
            get { return message.State; }
            set { message.State = value; }
        }

        public int CurrentValue
        {
            get { return message.CurrentValue; }
            set { message.CurrentValue = value; }
        }

        /// <summary>
        /// Returns the message object itself; ObjectiveManager.FindWithTag matches on this exact
        /// reference.
        /// </summary>
        public object Tag
        {
            get { return message; }
        }

        public bool Completed
        {
            // Compares CurrentValue with targetValue using the configured function; for example,
            // GreaterEqual with a target of 10 is false at 9 and true at 10. With Always, the
            // mission completes on the first event the manager posts, of any KPI type.
            get
            {
                switch (completeFunction)
                {
                    case KPICompleteFunction.Never:
                        return false;
                    case KPICompleteFunction.Less:
                        return CurrentValue < targetValue;
                    case KPICompleteFunction.LessEqual:
                        return CurrentValue <= targetValue;
                    case KPICompleteFunction.Greater:
                        return CurrentValue > targetValue;
                    case KPICompleteFunction.GreaterEqual:
                        return CurrentValue >= targetValue;
                    case KPICompleteFunction.Equal:
                        return CurrentValue == targetValue;
                    case KPICompleteFunction.NotEqual:
                        return CurrentValue != targetValue;
                    case KPICompleteFunction.Always:
                        return true;
                    default:
                        logger.Error("Unsupported function {0}", completeFunction);
                        return false;
                }
            }
        }

        private static readonly ILogger logger = new UnityLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private IMissionMessage message;
        /// <summary>
        /// type selects which KPI events count, valueOperation decides how an event changes
        /// progress, and completeFunction with targetValue decides completion.
        /// </summary>
        private KPIType type;
        private KPIValueOperation valueOperation;
        private KPICompleteFunction completeFunction;
        private int targetValue;

        public Mission(IMissionMessage message, KPIType type, KPIValueOperation valueOperation, KPICompleteFunction completeFunction, int targetValue)
        {
            this.message = message;
            this.type = type;
            this.valueOperation = valueOperation;
            this.completeFunction = completeFunction;
            this.targetValue = targetValue;
        }

        #region IObjective 实现
        /// <summary>
        /// Events of another KPI type are ignored. Add accumulates (5 then +3 gives 8, and a
        /// negative value lowers it), and Overwrite keeps the latest value. OverTop keeps the
        /// highest value seen (current 5 and value 3 stays 5), and EqualOverwrite only accepts a
        /// value equal to targetValue.
        /// </summary>
        public void ReceiveEvent(KPIType type, int value)
        {
            if (this.type != type)
            {
                return;
            }
            switch (this.valueOperation)
            {
                case KPIValueOperation.Add:
                    CurrentValue += value;
                    break;
                case KPIValueOperation.Overwrite:
                    CurrentValue = value;
                    break;
                case KPIValueOperation.OverTop:
                    if (value > CurrentValue)
                    {
                        CurrentValue = value;
                    }
                    break;
                case KPIValueOperation.EqualOverwrite:
                    if (value == targetValue)
                    {
                        CurrentValue = value;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// A state other than Idle only produces a warning; the mission is still set to Completed
        /// and the event still fires, so handlers run even on a repeated completion.
        /// </summary>
        public void OnComplete()
        {
            if (State != MissionState.Idle)
            {
                logger.Warn("Invalid mission state {0}", State);
            }
            State = MissionState.Completed;

            if (MissionCompleted != null)
            {
                MissionCompleted();
            }
            logger.Info("Mission {0} completed", MissionID);
        }
        #endregion
    }
}
