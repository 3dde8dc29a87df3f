// Stand-in for Stan's Assets Foundation (SA.Foundation.Patterns, SA.Foundation.Templates): the settings
// singleton that Android Native's settings derive from, and the result and error that its calls answer.
using System;
using UnityEngine;

namespace SA.Foundation.Patterns
{
    /// <summary>
    /// One settings asset per type, made on first use. A fresh one after Engine.Reset, as each test
    /// starts from the settings a new install has.
    /// </summary>
    public abstract class SA_ScriptableSingleton<T> : ScriptableObject where T : SA_ScriptableSingleton<T>, new()
    {
        static T s_Instance;

        static SA_ScriptableSingleton()
        {
            Engine.AddResetHook(ResetInstance);
        }

        static void ResetInstance()
        {
            s_Instance = null;
        }

        public static T Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = new T();
                    s_Instance.name = typeof(T).Name;
                }
                return s_Instance;
            }
        }
    }
}

namespace SA.Foundation.Templates
{
    /// <summary>Why a call failed.</summary>
    public class SA_Error
    {
        readonly string m_Message;

        public SA_Error(string message)
        {
            m_Message = message ?? "";
        }

        public string FullMessage { get { return m_Message; } }

        public override string ToString() { return m_Message; }
    }

    /// <summary>The answer of an asynchronous call: succeeded, or failed with an error.</summary>
    public class SA_Result
    {
        readonly SA_Error m_Error;

        public SA_Result()
        {
        }

        public SA_Result(SA_Error error)
        {
            m_Error = error;
        }

        public SA_Error Error { get { return m_Error; } }

        public bool IsSucceeded { get { return m_Error == null; } }
    }
}
