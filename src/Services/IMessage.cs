/*
 * Abstracts showing a text message as either a long or a short alert.
 */
namespace GPSSMobileNewGen.Services {
	public interface IMessage {
		void LongAlert(string message);
		void ShortAlert(string message);
	}
}
