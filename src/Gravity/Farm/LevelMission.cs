/*
 * Tracks a mission that completes in stages. CurrentTargetValue is the threshold for the present
 * stage and maxTargetValue the threshold for finishing outright, and both are compared against
 * progress held in the wrapped IMissionMessage. After each event, ObjectiveManager checks
 * CurrentLevelCompleted and Completed, then calls OnCurrentComplete for a stage and OnComplete for
 * the whole mission. Both paths set State to Completed, and that stops CurrentLevelCompleted from
 * reporting further stages until State is changed back.
 */
using System;
using System.Reflection;

namespace Gravity.Farm
{
    public class LevelMission : ILevelObjective
    {
        public long CurrentTargetValue;  //单次通过后，可以增加的目标值

        public event Action CurrentLevelMissionCompleted; //达到单次目标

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

        public object Tag
        {
            get { return message; }
        }

        public bool Completed
        {
            // Compares against maxTargetValue, with the int progress widened to long; for example,
            // with GreaterEqual, a stage target of 50 and a max of 200, progress of 60 finishes
            // the stage but not the mission. A max above int.MaxValue can never be reached by
            // Greater or GreaterEqual.
            get
            {
                switch (completeFunction)
                {
                    case KPICompleteFunction.Never:
                        return false;
                    case KPICompleteFunction.Less:
                        return CurrentValue < maxTargetValue;
                    case KPICompleteFunction.LessEqual:
                        return CurrentValue <= maxTargetValue;
                    case KPICompleteFunction.Greater:
                        return CurrentValue > maxTargetValue;
                    case KPICompleteFunction.GreaterEqual:
                        return CurrentValue >= maxTargetValue;
                    case KPICompleteFunction.Equal:
                        return CurrentValue == maxTargetValue;
                    case KPICompleteFunction.NotEqual:
                        return CurrentValue != maxTargetValue;
                    case KPICompleteFunction.Always:
                        return true;
                    default:
                        logger.Error("Unsupported function {0}", completeFunction);
                        return false;
                }
            }
        }

        /// <summary>
        /// 当前目标是否完成
        /// </summary>
        public bool CurrentLevelCompleted
        {
            get
            {
                //任务完成状态不再改变
                if (this.State == MissionState.Completed)
                {
                    return false;
                }

                // Uses the same comparisons as Completed, but against CurrentTargetValue, so
                // raising that field after a stage, say from 50 to 100, moves the next threshold.
                switch (completeFunction)
                {
                    case KPICompleteFunction.Never:
                        return false;
                    case KPICompleteFunction.Less:
                        return CurrentValue < CurrentTargetValue;
                    case KPICompleteFunction.LessEqual:
                        return CurrentValue <= CurrentTargetValue;
                    case KPICompleteFunction.Greater:
                        return CurrentValue > CurrentTargetValue;
                    case KPICompleteFunction.GreaterEqual:
                        return CurrentValue >= CurrentTargetValue;
                    case KPICompleteFunction.Equal:
                        return CurrentValue == CurrentTargetValue;
                    case KPICompleteFunction.NotEqual:
                        return CurrentValue != CurrentTargetValue;
                    case KPICompleteFunction.Always:
                        return true;
                    default:
                        logger.Error("Unsupported function {0}", completeFunction);
                        return false;
                }
            }
        }

        protected static readonly ILogger logger = new UnityLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private IMissionMessage message;
        private KPIType type;
        private KPIValueOperation valueOperation;
        private KPICompleteFunction completeFunction;
        /// <summary>
        /// A long, like CurrentTargetValue, while progress is stored as an int in the message.
        /// </summary>
        private long maxTargetValue;

        /// <summary>
        /// currentTargetValue sets only the first stage threshold; because CurrentTargetValue is a
        /// public field, callers can move it later.
        /// </summary>
        public LevelMission(IMissionMessage message, KPIType type, KPIValueOperation valueOperation, KPICompleteFunction completeFunction, long maxTargetValue, long currentTargetValue)
        {
            this.message = message;
            this.type = type;
            this.valueOperation = valueOperation;
            this.completeFunction = completeFunction;
            this.maxTargetValue = maxTargetValue;
            this.CurrentTargetValue = currentTargetValue;
        }

        #region ILevelObjective 实现

        /// <summary>
        /// Works like Mission.ReceiveEvent, except that EqualOverwrite matches the current stage
        /// target rather than the final one. With CurrentTargetValue 50, an event of 50 is stored
        /// and an event of 200 is ignored, even when 200 is the max.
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
                    if (value == CurrentTargetValue)
                    {
                        CurrentValue = value;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Marks the mission Completed and raises CurrentLevelMissionCompleted without logging.
        /// Until State is reset, CurrentLevelCompleted reports false, and a later OnComplete logs
        /// an invalid-state warning.
        /// </summary>
        public void OnCurrentComplete()
        {
            if (State != MissionState.Idle)
            {
                logger.Warn("Invalid mission state {0}", State);
            }
            State = MissionState.Completed;

            if (CurrentLevelMissionCompleted != null)
            {
                CurrentLevelMissionCompleted();
            }
        }

        /// <summary>
        /// Finishes the whole mission; the warning for a state other than Idle does not stop it.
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
