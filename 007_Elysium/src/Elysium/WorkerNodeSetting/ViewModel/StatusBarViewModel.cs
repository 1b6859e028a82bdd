/*
 * Holds the status text and progress value for a status bar. Text is cut only when it is read, so
 * the full string is kept.
 */
namespace Elysium.WorkerNodeSetting.ViewModel {
    public class StatusBarViewModel {
        public string Text {
            get {
                // For example, a 150-character text reads as its first 100 characters plus "...",
                // which is 103 characters.
                if (rawText.Length > StatusBarTextMaxLength)
                    return rawText.Substring(0, StatusBarTextMaxLength) + "...";
                else
                    return rawText;
            }
            set {
                if (rawText != value)
                    rawText = value;
            }
        }

        public int Progress {
            get => percent;
            set {
                if (percent != value)
                    percent = value;
            }
        }

        public StatusBarViewModel() {
            rawText = "";
            percent = 0;
        }

        private static readonly int StatusBarTextMaxLength = 100;

        private string rawText;
        private int percent;
    }
}
