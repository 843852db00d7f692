/*
 * Abstracts looking up a download folder path, returned as a string.
 */
namespace GPSSMobileNewGen.Services {
	public interface IDownloadFolder {
		string GetDownloadFolder();
	}
}
