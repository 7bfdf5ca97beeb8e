/*
 * Implements ILog as a silent logger: LogMsg discards every message, Terminate and Deactivate do
 * nothing, and p_Status always reports true.
 */
namespace SingletonLogger.Logger
{
    class DebugLogger :ILog
    {
        public DebugLogger()
        {
        }

        public void Terminate()
        {
        }

        public void LogMsg(string logMessage, Log.Level level)
        {
        }

        public bool p_Status
        {
            get 
            {
                return true;
            }
        }

        public void Deactivate()
        {
        }

        public override string ToString()
        {
            return "DebugLogger";
        }
    }
}
