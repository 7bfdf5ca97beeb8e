using System;

namespace MiveDor.Device.Update
{
    // Delegate used for controls who do not belong to the thread
    public delegate void DelegateSetupProgressBar(int min, int max, int value);
}
