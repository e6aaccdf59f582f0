#region Using Directives

using System;
using System.ComponentModel;
using Allemex.Utilities;
using System.Security;
using System.Runtime.ConstrainedExecution;
using System.Threading;


#endregion


namespace Allemex.Utilities
{
    /// <summary>
    /// Used for invoking events particularly in a thread-safe manner
    /// </summary>
    static public class InvokeUtilities
    {
        #region Public Methods


        /// <summary>
        /// <para>
        /// Invokes the event delegate synchronously. If the method target implements
        /// the ISynchronizeInvoke interface the method is invoked appropriately.
        /// </para>
        /// </summary>
        /// <param name="method">Delegate method for invoking.</param>
        /// <param name="sender">Event object sender.</param>
        /// <param name="args">Event arguments.</param>
        public static void InvokeEvent(Delegate method, object sender, EventArgs args)
        {
            // A null delegate, as for an event with no subscribers, is a no-op.
            if (method == null)
                return;
            // The array must match each handler's parameters, or DynamicInvoke throws.
            object[] Params = new object[] { sender, args };
            InvokeEventWorker(method, Params);
        }

        /// <summary>
        /// Invokes the event delegate synchronously. This is a convenience method for invoking a delegate
        /// without a sender and it use the InvokeEvent(Delegate, object, EventArgs) method.
        /// </summary>
        /// <param name="method">The delegate to be invoked.</param>
        /// <param name="args">The EventArgs parameter.</param>
        public static void InvokeEvent(Delegate method, EventArgs args)
        {
            if (method == null)
                return;
            object[] Params = new object[] { args };
            InvokeEventWorker(method, Params);
        }

        /// <summary>
        /// Invokes the event delegate synchronously. This is a convenience method that calls
        /// the InvokeEvent(Delegate, object, EventArgs).
        /// </summary>
        /// <param name="method">The method for invoking.</param>
        /// <param name="args">The EventArgs parameter for the imvoking.</param>
        public static void InvokeEvent(Delegate method, object args)
        {
            if (method == null)
                return;
            object[] Params = new object[] { args };
            InvokeEventWorker(method, Params);
        }

        #endregion



        #region InvokeUtilities Worker Thread

        /// <summary>
        /// Loops through all the methods of the delegate invoking each method. For methods that implement the ISynchronizeInvoke
        /// interface the methods are invoked accordingly in a thread-safe manner.
        /// </summary>
        /// <param name="Params">The parameters to pass to the methods.</param>
        private static void InvokeEventWorker(Delegate method, object[] Params)
        {
            // Handlers run in invocation-list order, and the first exception stops the rest.
            try
            {
                // Loop through all methods in delegate's invocation list and invoke them.
                foreach (Delegate ListMethod in method.GetInvocationList())
                {
                    // Check if this method implements the ISynchronizeInvoke interface.
                    ISynchronizeInvoke SynchronizeInvoke = ListMethod.Target as ISynchronizeInvoke;
                    // Targets needing a thread switch get BeginInvoke, which is not awaited, so
                    // their exceptions never reach this catch. Static handlers have a null target
                    // and run directly.
                    if (SynchronizeInvoke != null && SynchronizeInvoke.InvokeRequired)
                    {
                        // This method IS ISynchronizeInvoke and will be invoked asynchronously 
                        // on the appropriate thread
                        SynchronizeInvoke.BeginInvoke(ListMethod, Params);
                    }
                    else
                    {
                        // This method is NOT ISynchronizeInvoke and will be invoked in alternative 
                        // means, in this case directly on the thread of the caller.
                        ListMethod.DynamicInvoke(Params);
                    }
                }
            }
            catch (Exception exception)
            {
                // Pass the exception back to the caller: a handler's own exception comes wrapped
                // by DynamicInvoke, any other as it is.
                if (exception.InnerException == null)
                    throw;
                // Rethrowing the inner exception restarts its stack trace here.
                throw exception.InnerException;
            }
        }

        #endregion

    }
}
