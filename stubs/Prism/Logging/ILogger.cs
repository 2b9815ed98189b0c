// Stand-in for Prism.Logging's logger (Prism.Core): the app's SyvoLio.Loggers.AppCenterLogger implements it.
using System;

namespace Prism.Logging
{
    public interface ILogger
    {
        void Log(Exception exception, Category category, Priority priority);
    }

    public enum Category
    {
        Debug,
        Exception,
        Info,
        Warn
    }

    public enum Priority
    {
        None,
        High,
        Medium,
        Low
    }
}
