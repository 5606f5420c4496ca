/*
 * Wraps the shared cache MemCache.Instance behind try-style methods that log their work and turn
 * exceptions into a false result instead of throwing. AddOrUpdate first builds an absolute-expiry
 * policy through TryCreateCacheItemPolicy, which can tie the entry to parent keys that must
 * already be cached, and stores the value only if that step succeeds. TryGet, TryRemove and
 * TryRemoveByStartWith read or evict by exact key or by case-insensitive prefix. Contains calls
 * straight through, with no logging and no catch. Every instance works on the same
 * MemCache.Instance, so entries written through Current can be seen through any other instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Caching;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.Common.Caching;

namespace Cytefen.Connect.Common
{
    public  class CacheManager
    {
        #region Properties
		private LoggerHelpSingleton _logger = LoggerHelpSingleton.Instance;
		private const int TimeoutMaxWait = 20;
        /// <summary>
        /// Shared instance created once by the static initializer below; the public constructor
        /// still allows more instances, all backed by the same cache.
        /// </summary>
        public static CacheManager Current
        {
            get { return _cacheManager; }
        }
        #endregion

        #region Constructors
        public CacheManager() { }

        private static CacheManager _cacheManager = new CacheManager();

		private static readonly object syncObject = new object();
		
		
        #endregion


    

        #region Cache Handlers
        /// <summary>
        /// A wrong T makes the cast throw before value is assigned, so the catch logs it and the
        /// method returns false with value left at default(T).
        /// </summary>
        public bool TryGet<T>(string key, out T value)
        {
            _logger.LogInformation("[CacheManager][TryGet] entered in method");
            bool result = false;
            value = default(T);
            try
            {
                var temp = MemCache.Instance.Get(key);
                if (temp != null)
                {
                    _logger.LogVerbose("[CacheManager][TryGet] Item is not null "); 
                    value = (T)temp;
                    result = true;
                }

            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Something went wrong in {file}", _logger.GetCallingMemberDetailsWithFilePath());
            }
            _logger.LogInformation("[CacheManager][TryGet] method exited");
            return result;
        }


        /// <summary>
        /// Returns true whenever the removal call does not throw, including when no entry had that
        /// key.
        /// </summary>
        public bool TryRemove(string key)
        {
            _logger.LogInformation("[CacheManager][TryRemove] entered in method");
            bool result = false;
            try
            {
                _logger.LogVerbose("[CacheManager][TryRemove] Removing {key} ", key);
                var temp = MemCache.Instance.Remove(key);
                result = true;

            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Something went wrong in {file}", _logger.GetCallingMemberDetailsWithFilePath());
            }
            _logger.LogInformation("[CacheManager][TryRemove] method exited");
            return result;
        }

        public bool TryRemoveByStartWith(string key)
        {
            _logger.LogInformation("[CacheManager][TryRemoveByStartWith] entered in method");
            bool result = false;
            try
            {
                _logger.LogVerbose("[CacheManager][TryRemoveByStartWith] Removing {key} ", key);
                // ToList copies the matching keys first, so removals happen after the cache walk
                // ends rather than during it. Matching ignores case: prefix "case_" removes both
                // "CASE_1" and "case_2", and an empty prefix matches every key.
                var temp = MemCache.Instance.Where(x => x.Key.StartsWith(key, StringComparison.OrdinalIgnoreCase)).Select(y => y.Key).ToList();
                if(temp != null)
                {
                    _logger.LogVerbose("[CacheManager][TryRemoveByStartWith] key count {keycount}--- {@key} ", temp.Count, temp);
                    foreach (var item in temp)
                    {
                        var data = MemCache.Instance.Remove(item); 
                    }
                    // True even when no key matched.
                    result= true;
                }
               

            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Something went wrong in {file}", _logger.GetCallingMemberDetailsWithFilePath());
            }
            _logger.LogInformation("[CacheManager][TryRemoveByStartWith] method exited");
            return result;
        }

        public bool Contains(string key)
        {
            return MemCache.Instance.Contains(key);
        }

        /// <summary>
        /// retentionTime is in minutes, and zero or less means one hour. If any parent key is
        /// missing, the policy step reports false, nothing is stored and the method returns false.
        /// </summary>
        public bool AddOrUpdate<T>(string key, T value, int retentionTime = 0, List<string> parentCache = null)
        {
			_logger.LogInformation("[CacheManager][AddOrUpdate] method entered");
			bool result = false;
            try
            {
                _logger.LogVerbose("[CacheManager][AddOrUpdate] Adding/Updating the data {key} ", key);
				if (TryCreateCacheItemPolicy(retentionTime, parentCache, out CacheItemPolicy cachePolicy))
				{
					MemCache.Instance.Set(key, value, cachePolicy);
					result = true;
				}

            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Something went wrong in {file}", _logger.GetCallingMemberDetailsWithFilePath());
            }
			_logger.LogInformation("[CacheManager][AddOrUpdate] method exited");
			return result;
        }


		#endregion

		#region privaate methods
		private bool TryCreateCacheItemPolicy(int retentionTime, List<string> parentCache, out CacheItemPolicy cacheItemPolicy)
		{
			_logger.LogInformation("[CacheManager][TryCreateCacheItemPolicy] method entered");
			bool result = false;
			cacheItemPolicy = new CacheItemPolicy();


			// Absolute expiry from local time. At 10:00, retentionTime 30 gives 10:30, while 0 or
			// a negative value keeps the 11:00 default.
			DateTime dt = DateTime.Now.AddHours(1);
			if (retentionTime > 0)
			{
				dt = DateTime.Now.AddMinutes(retentionTime);
			}

			_logger.LogVerbose("[CacheManager][TryCreateCacheItemPolicy] Creating default expiry time for cache -- {Time} ", dt.ToString());
			cacheItemPolicy.AbsoluteExpiration = dt;
			result = true;
			if (parentCache != null && parentCache.Count > 0)
			{
				_logger.LogVerbose("[CacheManager][TryCreateCacheItemPolicy] parent cache is not null -- {parentCache}", parentCache.Count);
				// Reset so that a parent list with a missing key fails the whole call, even though
				// the expiry part succeeded.
				result = false;
				bool isValidParentCache = true;

				foreach (var parent in parentCache)
				{
					if (!Contains(parent))
					{
						isValidParentCache = false;
					}
				}

				if (isValidParentCache)
				{ 
					_logger.LogVerbose("[CacheManager][TryCreateCacheItemPolicy] change monitor");
					// One monitor watches all the parent keys. Under the System.Runtime.Caching
					// contract, a change to any of them, or its removal, evicts the entry stored
					// with this policy.
					cacheItemPolicy.ChangeMonitors.Add(MemCache.Instance.CreateCacheEntryChangeMonitor(parentCache));
					result = true;
				}
			}

			_logger.LogInformation("[CacheManager][TryCreateCacheItemPolicy] method exited");
			return result;
		}
		#endregion
	}
}
