// Stands in for the WPF application class in tests: the program's files log through App.log,
// and the real App derives from WPF's Application, which cannot load here.
using log4net;

namespace NordeTec.app
{
    public class App
    {
        public static readonly ILog log = LogManager.GetLogger(typeof(App));
    }
}
