namespace com.mivenia.framework.common.logging
{
    /// <summary>
    /// The logger every class holds; LogManager.GetLogger hands it out.
    /// </summary>
    public interface ILog
    {
        void Debug(string message);
        void Info(string message);
        void InfoFormat(string format, params object[] args);
        void Warn(string message);
        void Error(string message);
    }
}
