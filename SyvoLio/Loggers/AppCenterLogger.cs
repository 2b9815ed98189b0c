using System;
using System.Collections.Generic;
using Microsoft.AppCenter.Crashes;
using Prism.Logging;

namespace SyvoLio.Loggers
{
    /// <summary>
    /// Prism logger that reports the exceptions it is given to App Center, with their category and priority.
    /// </summary>
    public class AppCenterLogger : ILogger
    {
        public void Log(Exception exception, Category category, Priority priority)
        {
            // Null exceptions are dropped, since there is nothing to report.
            if (exception == null)
                return;

            // Category and priority go along as string properties on the error report.
            Crashes.TrackError(exception, new Dictionary<string, string>
            {
                { nameof(Category), category.ToString() },
                { nameof(Priority), priority.ToString() }
            });
        }
    }
}
