using System;

namespace WeldeTor.Synchronisation
{
    // Delegate used for controls who do not belong to the thread
    public delegate void DelegateProcessInfo(string s);
}
