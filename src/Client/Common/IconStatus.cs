/*
 * Lists five icon states; Unknown comes first, so it is default(IconStatus).
 */
using De.Lantavo.Common;
using De.Lantavo.Common.Model;

namespace De.Lantavo.Client.Common
{
    public enum IconStatus { Unknown, Ready, Offline, WarmingUp, SleepMode };
}
