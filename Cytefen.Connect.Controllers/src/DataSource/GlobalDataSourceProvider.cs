/*
 * Keeps one DataSourceProvider for the process, created and registered on first request and shared
 * by both accessors.
 */
using Cytefen.Connect.Context;
using Cytefen.Connect.LoggerHelp;
using Microsoft.VisualStudio.Threading;
using System;
using System.Threading.Tasks;

namespace Cytefen.Connect.Controllers.DataSource
{
    public static class GlobalDataSourceProvider
    {
        private static async Task<DataSourceProvider> CreateSharePointDataSourceProviderAsync()
        {
            LoggerHelpSingleton logger = LoggerHelpSingleton.Instance;
            try
            {
                logger.LogInformation("[GlobalDataSourceProvider][CreateSharePointDataSourceProviderAsync] Entered in method");
                var provider = new DataSourceProvider();
                // The provider is handed out only after registration completes, because its
                // lookups need the container built here.
                await provider.RegisterDataSourcesAsync().ConfigureAwait(false);

                return provider;
            }
            catch
            {
                throw;
            }
            finally
            {
                // In finally, so the exit message is logged whether creation succeeds or throws.
                logger.LogInformation("[GlobalDataSourceProvider][CreateSharePointDataSourceProviderAsync] Method exited");
            }
            
        }

        /// <summary>
        /// AsyncLazy starts the factory on the first GetValueAsync call and gives every caller the
        /// same task.
        /// </summary>
        private static readonly AsyncLazy<DataSourceProvider> DataSourceProviderLazy
            = new AsyncLazy<DataSourceProvider>(CreateSharePointDataSourceProviderAsync);

        public static Task<DataSourceProvider> SharePointProviderObject()
        {
            return DataSourceProviderLazy.GetValueAsync();
        }

        public static async Task<DataSourceProvider> SharePointProviderObjectAsync()
        {
            return await DataSourceProviderLazy.GetValueAsync();
        }
    }
}
