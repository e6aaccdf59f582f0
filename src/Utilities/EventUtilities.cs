#region Using Directives

using System;
using System.Reflection;
using Allemex.Utilities;
using System.Security;
using System.Runtime.ConstrainedExecution;
using System.Threading;


#endregion

namespace Allemex.Utilities
{
    /// <summary>
    /// Raises events on a thread pool thread.
    /// </summary>
    public static class EventUtilities
    {
        /// <summary>
        /// Queues the event delegate to be invoked on a thread pool thread.
        /// </summary>
        /// <param name="sender">Event object sender.</param>
        /// <param name="eventDelegate">The delegate to be invoked.</param>
        /// <param name="evtArgs">Event arguments.</param>
        public static void RaiseEventAsynchronously(object sender, Delegate eventDelegate, EventArgs evtArgs)
        {
            // Always uses the sender form, so the delegate receives (sender, args).
            EventInfo info = new EventInfo(true, sender, eventDelegate, evtArgs);
            // Returns at once; handler exceptions are raised on the pool thread, where an
            // unhandled exception ends the process.
            ThreadPool.QueueUserWorkItem(new WaitCallback(EventThreadProc), info);
        }

        /// <summary>
        /// Invokes the queued event on the thread pool thread.
        /// </summary>
        /// <param name="stateInfo">The EventInfo describing the event.</param>
        private static void EventThreadProc(object stateInfo)
        {
            EventInfo info = (EventInfo)stateInfo;
            // With UseSender false only the arguments are passed, for one-parameter delegates.
            if (info.UseSender)
            {
                InvokeUtilities.InvokeEvent(info.Delegate, info.Sender, info.Arguments);
                return;
            }
            InvokeUtilities.InvokeEvent(info.Delegate, info.Arguments);
        }
    }

    // Arguments for anonymous delegate methods 
    internal class EventInfo
    {
        private bool _useSender;
        public bool UseSender
        {
            get
            {
                return _useSender;
            }
            set
            {
                _useSender = value;
            }
        }
        private object _sender;

        public object Sender
        {
            get
            {
                return _sender;
            }
            set
            {
                _sender = value;
            }
        }
        private Delegate _eventDelegate;

        public Delegate Delegate
        {
            get
            {
                return _eventDelegate;
            }
            set
            {
                _eventDelegate = value;
            }
        }
        private EventArgs _eventArguments;

        public EventArgs Arguments
        {
            get
            {
                return _eventArguments;
            }
            set
            {
                _eventArguments = value;
            }
        }
        /// <summary>
        /// Plain holder carried through QueueUserWorkItem as its state object.
        /// </summary>
        public EventInfo(bool useSender, object sender, Delegate eventDelegate, EventArgs args)
        {
            _useSender = useSender;
            _sender = sender;
            _eventDelegate = eventDelegate;
            _eventArguments = args;
        }
    }
}
