/*
 * Maps native pointers to managed wrapper objects, keeping one dictionary per requested type, all
 * guarded by a single lock. Entries hold weak references, so a cached wrapper can be collected; a
 * lookup then yields null, or CreateOrGetObject builds a new one. Flush disposes every live
 * disposable target but leaves all entries in place, and RemoveObject drops one pointer for one
 * type.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Helper
{
    public static class NativeObjectCache
    {
        private static object _lock = new object();
        /// <summary>
        /// Keyed first by the generic type argument, so the same pointer registered as two types
        /// gets two independent entries.
        /// </summary>
        private static Dictionary<Type, Dictionary<IntPtr, WeakReference>> _objectCache = 
             new Dictionary<Type, Dictionary<IntPtr, WeakReference>>();

        public static void AddObject<T>(IntPtr nativePtr, T obj) where T : class
        {
            lock (_lock)
            {
                //增加型別字典索引判斷
                Dictionary<IntPtr, WeakReference> dict = null;
                if (!_objectCache.TryGetValue(typeof(T), out dict) || null == dict)
                {
                    dict = new Dictionary<IntPtr, WeakReference>();
                    _objectCache[typeof(T)] = dict;
                }

                // Adding a pointer that is already present replaces its entry.
                dict[nativePtr] = new WeakReference(obj);
            }
        }

        public static void Flush()
        {
            lock (_lock)
            {
                //Flush
                foreach (var k in _objectCache.ToArray())
                {
                    foreach (var l in k.Value.ToArray())
                    {
                        //get WeakReference Target to IDisposable ,以便Dispose函數呼叫
                        var o = l.Value.Target as IDisposable;
                        if (null != o)
                        {
                            // Entries stay after disposal, so GetObject can still return a
                            // disposed object while it is alive.
                            o.Dispose();
                        }
                    }
                }
            }
        }


        public static void RemoveObject<T>(IntPtr nativePtr)
        {
            lock (_lock)
            {

                //增加型別字典索引判斷
                Dictionary<IntPtr, WeakReference> dict = null;
                if (!_objectCache.TryGetValue(typeof(T), out dict) || null == dict)
                {
                    // A missing type dictionary is created even here, so removing from an unknown
                    // type leaves an empty dictionary behind.
                    dict = new Dictionary<IntPtr, WeakReference>();
                    _objectCache[typeof(T)] = dict;
                }

                if (dict.ContainsKey(nativePtr))
                {
                    dict.Remove(nativePtr);
                }
            }
        }

        public static T GetObject<T>(IntPtr nativePtr) where T : class
        {
            lock (_lock)
            {
                //增加型別字典索引判斷
                Dictionary<IntPtr, WeakReference> dict = null;
                if (!_objectCache.TryGetValue(typeof(T), out dict) || null == dict)
                {
                    dict = new Dictionary<IntPtr, WeakReference>();
                    _objectCache[typeof(T)] = dict;
                }

                WeakReference weakRef = null;
                if (dict.TryGetValue(nativePtr, out weakRef) && null != weakRef)
                {
                    // Target becomes null once the wrapper is collected, so a stale entry returns
                    // null here rather than being removed.
                    var obj = weakRef.Target as T;
                    if (null != obj)
                    {
                        return obj;
                    }
                }
                return null;
            }
        }

        public static T CreateOrGetObject<T>( IntPtr nativePtr, Func<IntPtr, T> create ) where T : class {
			T obj = null;
            lock ( _lock ) {
                //增加型別字典索引判斷
                Dictionary<IntPtr, WeakReference> dict = null;
                if (!_objectCache.TryGetValue(typeof(T), out dict) || null == dict)
                {
                    dict = new Dictionary<IntPtr, WeakReference>();
                    _objectCache[typeof(T)] = dict;
                }

                WeakReference weakRef = null;
                // Target is read after IsAlive, so obj can still be null if collection happens in
                // between; that case falls through to creation.
                if (dict.TryGetValue( nativePtr, out weakRef ) && null != weakRef && weakRef.IsAlive) {
					obj = weakRef.Target as T;
                }    

				if (null == obj) {
					if (null != create) {
						// The factory runs while the lock is held, and its result replaces any
						// dead entry for this pointer.
						obj = create( nativePtr );
						dict[nativePtr] = new WeakReference( obj );
					} else if (typeof(T) == typeof( System.Object )) {
						// With no factory and T as object, the pointer itself is boxed and
						// returned without being cached; any other T gives null.
						obj = (T)(object)nativePtr;
					}
				}
			}

			return obj;
        }
    }
}
