/*
 * Starts the native UI system from a license key, settings, event listener, log severity and
 * handlers, and returns a non-owning UISystem wrapper, or null when the native call returns a zero
 * pointer.
 */
using System;

namespace LansaNix
{
    internal class SolrovioNativeDLL
    {
        internal const string Name = "LansaNix_Native";
    }

    public class LansaNix_Native
    {
        public static UISystem InitializeUISystem(string licenseKey,
            SystemSettingsBase settings, EventListener listener,
            Severity logSeverity, ILogHandler logHandler, FileHandler fileHandler)
        {
            // Each managed argument is passed as its native handle, and the severity enum is
            // passed as its integer value.
            IntPtr cPtr = LansaNix_NativePINVOKE.InitializeUISystem__SWIG_0(
                licenseKey, SystemSettingsBase.getCPtr(settings),
                EventListener.getCPtr(listener), (int)logSeverity,
                ILogHandler.getCPtr(logHandler), FileHandler.getCPtr(fileHandler));
            UISystem returnValue = cPtr == IntPtr.Zero ? null : new UISystem(cPtr, false);
            // A native failure is recorded as a pending exception during the call and rethrown
            // here, after the wrapper is built but before it is returned.
            if (LansaNix_NativePINVOKE.SWIGPendingException.Pending) throw LansaNix_NativePINVOKE.SWIGPendingException.Retrieve();
            return returnValue;
        }

        /// <summary>
        /// Works like the first overload but takes no file handler and calls a separate native
        /// entry point.
        /// </summary>
        public static UISystem InitializeUISystem(string licenseKey,
            SystemSettingsBase settings, EventListener listener,
            Severity logSeverity, ILogHandler logHandler)
        {
            IntPtr cPtr = LansaNix_NativePINVOKE.InitializeUISystem__SWIG_1(
                licenseKey, SystemSettingsBase.getCPtr(settings),
                EventListener.getCPtr(listener), (int)logSeverity,
                ILogHandler.getCPtr(logHandler));
            UISystem returnValue = cPtr == IntPtr.Zero ? null : new UISystem(cPtr, false);
            if (LansaNix_NativePINVOKE.SWIGPendingException.Pending) throw LansaNix_NativePINVOKE.SWIGPendingException.Retrieve();
            return returnValue;
        }
    }
}
