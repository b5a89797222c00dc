// Stand-in for the TeamTalk 4 SDK's .NET client class, BearWare.TeamTalk4, which no package
// registry serves. It holds only what GroupTalk calls. Where the SDK is installed, its own
// assembly takes the place of this project.

namespace BearWare
{
    public class TeamTalk4
    {
        readonly bool pollBased;

        /// <summary>
        /// This stub only stores the flag, whereas the SDK constructor creates a native client
        /// instance.
        /// </summary>
        public TeamTalk4(bool pollBased)
        {
            this.pollBased = pollBased;
        }
    }
}
