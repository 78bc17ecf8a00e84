/*
 * Runs delegates inside a chosen AppDomain through an Executer object that lives in that domain.
 * GetExecuterForAppDomain checks the local cache first and then the target domain's data slot
 * under dataKey. Only if both are empty does it run Initialize inside the target domain, which
 * creates the Executer there and stores it. Because Executer derives from MarshalByRefObject, the
 * value read back is a proxy, so calling RemoteInvoke on it from Invoke or BasicInvoke runs the
 * delegate in the target domain and returns its result across the boundary. Proxies stay cached
 * until their domain raises DomainUnload.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Solrilor.Utils.Plugin
{
    public class CrossAppDomainExecute
    {
        private const string dataKey = "LublajRu0ri5swoAqiuzoUpluNIamietr1ayl";
        /// <summary>
        /// Static fields are per AppDomain, so each domain that has run Initialize holds its own
        /// instance here.
        /// </summary>
        private static Executer singleton = null;

        public static Object Invoke(AppDomain appDomain, CrossAppDomainDelegateWithArgs callBack, params object[] args)
        {
            return GetExecuterForAppDomain(appDomain).RemoteInvoke(callBack, args);
        }

        protected static Object BasicInvoke(AppDomain appDomain, Delegate callBack, Object[] args)
        {
            return GetExecuterForAppDomain(appDomain).RemoteInvoke(callBack, args);
        }

        private static void Initialize()
        {
            if (singleton == null)
            {
                singleton = new Executer();
                AppDomain.CurrentDomain.SetData(dataKey, singleton);
            }
        }
        
        private static Executer GetExecuterForAppDomain(AppDomain appDomain)
        {
            Executer result = Cache.Lookup(appDomain);
            if (result == null)
            {
                object singletonObject = appDomain.GetData(dataKey);
                if (singletonObject == null)
                {
                    // DoCallBack executes Initialize inside the target domain, so both the new
                    // Executer and its SetData happen there, and the second GetData then finds it.
                    appDomain.DoCallBack(new CrossAppDomainDelegate(Initialize));
                    singletonObject = appDomain.GetData(dataKey);
                }
                result = (Executer)singletonObject;
                Cache.Add(appDomain, result);
            }
            return result;
        }

        private class Executer : MarshalByRefObject
        {
            public object RemoteInvoke(Delegate callBack, object[] args)
            {
                try
                {
                    // DynamicInvoke wraps any exception the delegate throws in
                    // TargetInvocationException, and the catch unwraps it so callers see the
                    // delegate's own exception type.
                    return callBack.DynamicInvoke(args);
                }
                catch (TargetInvocationException e)
                {
                    throw e.InnerException;
                }
            }

            /// <summary>
            /// This is the overload Invoke uses: it calls the typed delegate directly, with no
            /// reflection and no unwrapping.
            /// </summary>
            public object RemoteInvoke(CrossAppDomainDelegateWithArgs callBack, object[] args)
            {
                return callBack(args);
            }
        
            /// <summary>
            /// A null lease means remoting never expires this object, so cached proxies keep
            /// working for as long as the domain lives.
            /// </summary>
            public override object InitializeLifetimeService()
            {
                return null;
            }
        }

        private static class Cache
        {
            private class ListItem
            {
                public readonly AppDomain AppDomain;
                public readonly Executer Executer;
                public ListItem(AppDomain appDomain, Executer executer) { AppDomain = appDomain; Executer = executer; }
            }

            /// <summary>
            /// This is a linear list keyed by AppDomain reference, so a lookup scans every entry.
            /// </summary>
            private static readonly List<ListItem> list = new List<ListItem>();

            public static Executer Lookup(AppDomain appDomain)
            {
                ListItem found = list.Find(item => item.AppDomain == appDomain);
                return found != null ? found.Executer : null;
            }

            public static void Add(AppDomain appDomain, Executer executer)
            {
                list.Add(new ListItem(appDomain, executer));
                // Each cached domain gets a handler that drops its entries on unload, so a proxy
                // into an unloaded domain is not returned later.
                appDomain.DomainUnload += AppDomain_OnDomainUnload;
            }

            private static void AppDomain_OnDomainUnload(object sender, EventArgs e)
            {
                list.RemoveAll(item => item.AppDomain == sender);
            }
        }
   }
}
