using System.Windows;

namespace AldaTor {

    /// <summary>
    /// App
    /// </summary>
    public partial class App : Application {
    }
}
