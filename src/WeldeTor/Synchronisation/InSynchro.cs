using Common.Data;
using Common.Logging;
using WeldeTor.Garralia270;
using WeldeTor.Model.InSync_XmlPlacholders;
using WeldeTor.Utils.Conversion;
using WeldeTor.Model.XmlStruct;
using Common.Extensions;

namespace WeldeTor.Synchronisation
{
  /// <summary>
  /// Callback that receives a progress value during synchronisation; the meaning and range of the
  /// value are set by the caller.
  /// </summary>
  public delegate void DelegateUpdateProgressBar(int value);
}
