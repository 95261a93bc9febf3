using UnityEngine;
using System;
using System.Collections.Generic;
using Object = UnityEngine.Object;
using FenreVio;

namespace FenreVio
{
    /// <summary>
    /// Runs callbacks a fixed number of frames after they are queued. Each task sits in both the
    /// list (for ordering) and the id map (for removal), so both must change together.
    /// </summary>
    class DelayTaskManager : Singleton<DelayTaskManager>
    {
        /// <summary>
        /// Tasks are recycled through this pool and fetched by task type, so a recycled task may
        /// carry fields from an earlier use until they are set again.
        /// </summary>
        ObjArrayPool _taskPool = new ObjArrayPool(1, 50);
        LinkedList<DelayTaskBase> _tasks = new LinkedList<DelayTaskBase>();
        Dictionary<int, DelayTaskBase> _queryDic = new Dictionary<int, DelayTaskBase>();

        IDAllocer_Int32 _id_alloc = new IDAllocer_Int32(1);
        int _update_frame = -1;

        /// <summary>
        /// The task runs on the first OnUpdate where the frames elapsed since queueing reach
        /// delayFrame. Queued at frame 100 with delay 3, it runs at frame 103; a delay of 0 or less
        /// runs on the next OnUpdate.
        /// </summary>
        public int DoItDelay(NoParamDelayTask.DelayMethod method, int delayFrame)
        {
            NoParamDelayTask t = alloc<NoParamDelayTask>(TaskType.noparam);
            t.m_method = method;
            // A task queued during or after this frame's pass waits at least for the next frame's.
            t.m_delayFrame = _update_frame == Time.frameCount ? Math.Max(delayFrame, 1) : delayFrame;
            t.m_addFrame = Time.frameCount;
            t.m_id = _id_alloc.AllocID();
            _tasks.AddLast(t);
            _queryDic.Add(t.m_id, t);
            return t.m_id;
        }

        /// <summary>
        /// Unknown or already finished ids are ignored, so removing twice does no harm.
        /// </summary>
        public void RemoveTask(int id)
        {
            DelayTaskBase task = null;
            if (!_queryDic.TryGetValue(id, out task))
            {
                return;
            }
            _queryDic.Remove(id);
            _tasks.Remove(task);
            _taskPool.recycle(task);
        }

        public void OnUpdate()
        {
            int cur_frame = Time.frameCount;
            _update_frame = cur_frame;

            LinkedListNode<DelayTaskBase> node = _tasks.First;
            LinkedListNode<DelayTaskBase> node_p = null;
            while (node != null)
            {
                DelayTaskBase task = node.Value;
                // Uses the frame count read once at the start of this pass; a task queued by a
                // callback waits for the next pass (see DoItDelay).
                if ((cur_frame - task.m_addFrame) >= task.m_delayFrame)
                {
                    _queryDic.Remove(task.m_id);
                    task.callDelayMethod();

                    // The node is unlinked only after the callback returns. If the callback
                    // removes its own id, RemoveTask finds nothing, as the id went before the call.
                    _tasks.Remove(node);

                    // Resumes from the previous node's successor instead of node.Next, because the
                    // node has been unlinked. node_p is never advanced, so every removal restarts
                    // the scan from the head; tasks already passed are checked again.
                    if (node_p == null)
                        node = _tasks.First;
                    else
                        node = node_p.Next;

                    _taskPool.recycle(task);
                }
                else
                {
                    node = node.Next;
                }
            }
        }

        /// <summary>
        /// Drops all pending tasks without running them.
        /// </summary>
        public void Clear()
        {
            foreach (DelayTaskBase task in _tasks)
            {
                _taskPool.recycle(task);
            }
            _tasks.Clear();
            _queryDic.Clear();
        }

        T alloc<T>(TaskType t)
            where T : DelayTaskBase, new()
        {
            // Falls back to creating a new task when the pool has none of this type.
            T task = _taskPool.alloc((int)t) as T;
            if (task == null)
                task = new T();

            return task;
        }
    }
}
