/*
 * Message bus keyed by message name, where each name maps to a chain of handlers identified by a
 * function-name string. Registering a function name again replaces its handler in place and
 * revives it. Removing a name only marks its entry invalid, so a chain never shrinks, while an
 * empty function name drops the whole chain. SendNotification runs the valid handlers in
 * registration order and logs, rather than rethrows, any exception.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The singleton is created lazily on first access to Instance.
/// </summary>
public class GameEventManager
{
    static private GameEventManager m_instance;

    /// <summary>
    /// 回调函数
    /// </summary>
    /// <param name="objs"></param>
    public delegate void GameEventHandler(params System.Object[] objs);

    /// <summary>
    /// 事件数据结构类
    /// </summary>
    public class eventData
    {
        public string name = string.Empty;             //方法名字
        public GameEventHandler eventHandle = null;    //回调代理函数
        /// <summary>
        /// false marks a removed entry that stays in the list; Invoke skips it, and AddEvent with
        /// the same name revives it.
        /// </summary>
        public bool isValid = false;
        public eventData(string str, GameEventHandler handle)
        {
            name = str;
            eventHandle = handle;
            isValid = true;
        }
    }

    /// <summary>
    /// 事件链结构
    /// </summary>
    public class eventChain
    {
        /// <summary>
        /// 一个消息下的事件链
        /// </summary>
        List<eventData> eventList = new List<eventData>();

        /// <summary>
        /// 将消息广播给事件链中的所有handler
        /// </summary>
        /// <param name="objs"></param>
        public void Invoke(object[] objs)
        {
            // Count is re-read on every pass, so handlers appended during dispatch also run. An
            // exception stops the remaining handlers and is caught by SendNotification.
            for(int i = 0; i < eventList.Count; i++)
            {
                if (eventList[i].isValid && eventList[i].eventHandle != null)
                {
                    eventList[i].eventHandle(objs);
                }
            }
        }

        /// <summary>
        /// 添加事件
        /// </summary>
        /// <param name="func"></param>
        public bool AddEvent(string func, GameEventHandler handle)
        {
            bool retbool = false;   //如果原来存在该回调的话，则返回false
            bool funcFond = false;  //记录是否添加的回调是否已经存在，这样做是为了避免不必要的重复回调

            // The search includes invalid entries, so a revived handler keeps its original
            // position in the order.
            for (int i = 0; i < eventList.Count; i++)
            {
                if (eventList[i].name == func)
                {
                    eventList[i].eventHandle = handle;
                    eventList[i].isValid = true;
                    funcFond = true;
                    break;
                }
            }

            if (!funcFond)
               eventList.Add(new eventData(func,handle));

            // Returns true only when a new entry was appended; RegisterEvent ignores the value.
            retbool = !funcFond;
            return retbool;
        }

        /// <summary>
        ///  移除事件
        /// </summary>
        /// <param name="func"></param>
        public void RemoveEvent(string func)
        {
            // Scans from the end and invalidates only the first match found; AddEvent keeps names
            // unique, so at most one entry matches.
            for (int i = eventList.Count; i > 0; --i)
            {
                if (eventList[i - 1].name == func)
                {
                    eventList[i - 1].isValid = false;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// 消息名与事件链Map
    /// </summary>
    private Dictionary<string, eventChain> eventMap = new Dictionary<string, eventChain>();

    public GameEventManager() { }

    static public GameEventManager Instance
    {
        get
        {
            if (null == m_instance)
                m_instance = new GameEventManager();
            return m_instance;
        }
    }

    /// <summary>
    /// 注册事件
    /// </summary>
    /// <param name="cmdName"></param>
    /// <param name="funcName"></param>
    /// <param name="handler"></param>
    public void RegisterEvent(string cmdName, string funcName, GameEventHandler handler)
    {
        eventChain chain = null;
        // The first registration under a message name creates its chain.
        if (eventMap.ContainsKey(cmdName))
        {
            if (eventMap.TryGetValue(cmdName, out chain))
            {
                chain.AddEvent(funcName, handler);
            }
        }
        else
        {
            chain = new eventChain();
            chain.AddEvent(funcName, handler);
            eventMap.Add(cmdName, chain);
        }
    }

    /// <summary>
    /// 移除事件
    /// </summary>
    /// <param name="cmdName"></param>
    /// <param name="funcName"></param>
    public void RemoveHandler(string cmdName,string funcName)
    {
        eventChain chain = null;
        if (eventMap.ContainsKey(cmdName))
        {
            // A null or empty funcName removes the whole chain; an unknown cmdName is ignored.
            if (funcName == null || funcName == string.Empty)
                eventMap.Remove(cmdName);
            else if (eventMap.TryGetValue(cmdName, out chain))
                chain.RemoveEvent(funcName);
        }
    }

    /// <summary>
    /// 发送消息
    /// </summary>
    /// <param name="cmdName"></param>
    /// <param name="objs"></param>
    public void SendNotification(string cmdName,params object[] objs)
    {
        eventChain chain = null;
        // Sending to a name with no chain does nothing.
        if (eventMap.ContainsKey(cmdName))
        {
            if (eventMap.TryGetValue(cmdName, out chain))
            {
                try
                {
                    chain.Invoke(objs);
                }
                catch(Exception e)
                {
                    // The log line holds the message name, the argument count and each argument.
                    string errStr = "!!!!!Error: Game event handle error:" + cmdName + "objsCount:";
                    errStr += objs.Length.ToString();
                    foreach(object o in objs)
                    {
                        errStr += " " + o;
                    }
                    Debug.LogError(errStr);
                    Debug.Log(e);
                }
            }
        }
    }
}
