using System;
using System.Threading.Tasks;

namespace Evrovel.Tests
{
    public static class TaskTimeout
    {
        /// <summary>
        /// A job that waits for an answer which never comes fails its test instead of hanging it.
        /// </summary>
        public static Task<T> Within<T>(this Task<T> task) => task.WaitAsync(TimeSpan.FromSeconds(10));
    }
}
