
/*
 * Callback type that passes an integer progress value for a progress bar to show.
 */
namespace WeldeTor.Synchronisation
{
  public delegate void DelegateUpdateProgressBar(int value);
}
