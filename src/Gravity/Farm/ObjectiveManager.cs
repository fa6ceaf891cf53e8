/*
 * Holds the active objectives and passes each KPI event to all of them. PostEvent updates every
 * objective and collects those that finished a stage or finished outright. Only after that loop
 * does it run their callbacks, remove finished objectives and raise ObjectiveStateChanged.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Gravity.Farm
{
    public class ObjectiveManager
    {
        private static readonly ILogger logger = new UnityLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private List<IObjective> objectiveList;

        public ObjectiveManager()
        {
            objectiveList = new List<IObjective>();
        }

        /// <summary>
        /// Resets this instance by clearing objective list.
        /// </summary>
        public void Reset()
        {
            objectiveList.Clear();
        }

        /// <summary>
        /// 添加目标
        /// </summary>
        /// <param name="mission">Mission.</param>
        public void AddObjective(IObjective mission)
        {
            objectiveList.Add(mission);
        }

        /// <summary>
        /// 删除目标
        /// </summary>
        /// <param name="mission">Mission.</param>
        public void RemoveObjective(IObjective mission)
        {
            objectiveList.Remove(mission);
        }

        /// <summary>
        /// Finds the objective with the given tag.
        /// </summary>
        /// <returns>The objective with the tag.</returns>
        /// <param name="tag">Tag.</param>
        public IObjective FindWithTag(object tag)
        {
            // == on object operands compares references, so the tag must be the very object the
            // objective returns, such as a mission's message instance.
            return objectiveList.Find(x => x.Tag == tag);
        }

        /// <summary>
        /// 发送事件
        /// </summary>
        /// <param name="type"></param>
        /// <param name="value">Value.</param>
        public void PostEvent(KPIType type, int value)
        {
            List<IObjective> objectiveCompleteList = null;
            List<ILevelObjective> levelObjectiveCompleteList = null;

            // Completion is only recorded inside this loop, because running callbacks or removing
            // items while a foreach walks objectiveList would invalidate the enumerator.
            foreach (var objective in objectiveList)
            {
                objective.ReceiveEvent(type, value);

                // Checked for every objective after every event, not only for those whose KPI type
                // matched.
                if (objective.Completed)
                {
                    if (objectiveCompleteList == null)
                    {
                        objectiveCompleteList = new List<IObjective>();
                    }

                    objectiveCompleteList.Add(objective);
                }
                if (objective is ILevelObjective)
                {
                    ILevelObjective levelObjective = objective as ILevelObjective;

                    if (levelObjective.CurrentLevelCompleted)
                    {
                        if (levelObjectiveCompleteList == null)
                        {
                            levelObjectiveCompleteList = new List<ILevelObjective>();
                        }

                        levelObjectiveCompleteList.Add(levelObjective);
                    }
                }
            }

            // Stage callbacks run before full completions, so an objective that meets both in one
            // event gets OnCurrentComplete and then OnComplete.
            if (levelObjectiveCompleteList != null)
            {
                foreach (var objective in levelObjectiveCompleteList)
                {
                    objective.OnCurrentComplete();
                }
                levelObjectiveCompleteList.Clear();
            }
            if (objectiveCompleteList != null)
            {
                foreach (var objective in objectiveCompleteList)
                {
                    // Finished objectives leave the list before any OnComplete handler runs, so a
                    // handler that posts another event will not see them again.
                    objectiveList.Remove(objective);
                }

                foreach (var objective in objectiveCompleteList)
                {
                    objective.OnComplete();
                }
                objectiveCompleteList.Clear();
                // Raised only when at least one objective finished outright; stage completions
                // alone do not raise it.
                if (ObjectiveStateChanged != null) ObjectiveStateChanged();
            }
        }

        public event Action ObjectiveStateChanged;
    }
}
