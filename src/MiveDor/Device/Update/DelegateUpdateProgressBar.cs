/*
 * Declares the callback signature that moves a progress bar to a new value.
 */
namespace MiveDor.Device.Update
{
    public delegate void DelegateUpdateProgressBar(int value);
}
