// Stand-in for Leguar's Dot Matrix Display asset (namespace Leguar.DotMatrix): a display whose controller
// runs queued commands in order as the DotMatrix component updates (text shown, pauses in game time,
// callbacks). Nothing is drawn; the text shown is kept readable in the stand-in-only CurrentText.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Leguar.DotMatrix
{
    /// <summary>A command for the display's controller.</summary>
    public abstract class AbsCmd
    {
        internal AbsCmd()
        {
        }

        /// <summary>Runs for `elapsed` seconds since the command began; true once it is done.</summary>
        internal abstract bool Run(Controller controller, float elapsed);
    }

    /// <summary>A command that places its content on the display.</summary>
    public abstract class AbsCmdPosition : AbsCmd
    {
        public enum HorPositions
        {
            Left,
            Center,
            Right
        }

        HorPositions m_HorPosition = HorPositions.Left;

        internal AbsCmdPosition()
        {
        }

        public HorPositions HorPosition { get { return m_HorPosition; } set { m_HorPosition = value; } }
    }

    /// <summary>Shows the text (at once; the command is then done).</summary>
    public class TextCommand : AbsCmdPosition
    {
        readonly string m_Text;

        public TextCommand(string text)
        {
            m_Text = text ?? "";
        }

        internal override bool Run(Controller controller, float elapsed)
        {
            controller.Show(m_Text, HorPosition);
            return true;
        }
    }

    /// <summary>Waits the seconds (game time) before the next command.</summary>
    public class PauseCommand : AbsCmd
    {
        readonly float m_Seconds;

        public PauseCommand(float seconds)
        {
            m_Seconds = seconds;
        }

        internal override bool Run(Controller controller, float elapsed)
        {
            return elapsed >= m_Seconds;
        }
    }

    /// <summary>Calls the action when its turn comes.</summary>
    public class CallbackCommand : AbsCmd
    {
        readonly Action m_Callback;

        public CallbackCommand(Action callback)
        {
            m_Callback = callback;
        }

        internal override bool Run(Controller controller, float elapsed)
        {
            if (m_Callback != null)
            {
                m_Callback();
            }
            return true;
        }
    }

    /// <summary>The display's command queue.</summary>
    public class Controller
    {
        // Commands that finish at once (texts, callbacks) run in the same frame; this caps them so that a
        // callback that queues itself again without a pause cannot hang the frame.
        const int MaxCommandsPerFrame = 256;

        readonly Queue<AbsCmd> m_Queue = new Queue<AbsCmd>();
        AbsCmd m_Current;
        float m_CurrentStart;
        string m_Text = "";
        AbsCmdPosition.HorPositions m_TextPosition = AbsCmdPosition.HorPositions.Left;

        internal readonly DotMatrix m_Owner;

        internal Controller(DotMatrix owner)
        {
            m_Owner = owner;
        }

        public void AddCommand(AbsCmd command)
        {
            if (command != null)
            {
                m_Queue.Enqueue(command);
            }
        }

        /// <summary>Stand-in only: the text the display shows now ("" when blank).</summary>
        public string CurrentText { get { return m_Text; } }

        /// <summary>Stand-in only: where the current text is placed.</summary>
        public AbsCmdPosition.HorPositions CurrentTextPosition { get { return m_TextPosition; } }

        internal void Show(string text, AbsCmdPosition.HorPositions position)
        {
            m_Text = text;
            m_TextPosition = position;
        }

        internal void Step(float now)
        {
            for (int n = 0; n < MaxCommandsPerFrame; n++)
            {
                if (m_Current == null)
                {
                    if (m_Queue.Count == 0)
                    {
                        return;
                    }
                    m_Current = m_Queue.Dequeue();
                    m_CurrentStart = now;
                }
                AbsCmd running = m_Current;
                if (!running.Run(this, now - m_CurrentStart))
                {
                    return;
                }
                if (m_Current == running)
                {
                    m_Current = null;
                }
            }
        }
    }

    /// <summary>The display. Its controller runs its commands as the component updates.</summary>
    public class DotMatrix : MonoBehaviour
    {
        Controller m_Controller;

        public Controller GetController()
        {
            // A copy made by Instantiate gets its own controller, not the original's.
            if (m_Controller == null || !ReferenceEquals(m_Controller.m_Owner, this))
            {
                m_Controller = new Controller(this);
            }
            return m_Controller;
        }

        /// <summary>Stand-in only: the text the display shows now ("" when blank).</summary>
        public string CurrentText { get { return GetController().CurrentText; } }

        void Update()
        {
            GetController().Step(Time.time);
        }
    }
}
