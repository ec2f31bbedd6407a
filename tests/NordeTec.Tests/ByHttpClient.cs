// Stands in for the program's HTTP client in tests: the real ByHttpClient opens dialogs (WPF). The
// notice-order service's local rules, which the tests run, never reach it.
using System;
using System.Collections.Generic;
using NordeTec.result;

namespace NordeTec.common
{
    static class ByHttpClient
    {
        public static Result<T> Get<T>(string url, Dictionary<string, string> headers = null, bool isCheckToken = true)
        {
            throw new NotSupportedException("no back office in tests: " + url);
        }
    }
}
