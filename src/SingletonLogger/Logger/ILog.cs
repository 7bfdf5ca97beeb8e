/*
 * Logger contract: log a message at a level, deactivate or terminate the logger, and read its
 * p_Status flag.
 */
namespace SingletonLogger.Logger {
  public interface ILog {
    void LogMsg(string logMessage, Log.Level level);
    void Terminate();
    void Deactivate();
    bool p_Status { get; }
  }
}
