using System.Windows;

namespace GroupTalk
{
    public partial class App : Application
    {
    }
}
