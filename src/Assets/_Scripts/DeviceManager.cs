/*
 * Reads the log, version and bundle text assets into display strings, and toggles pause with the
 * Space key. GetCurrentLog calls GetLastCommitNumber, which takes the version text before its
 * first "##", and cuts the log at that commit number. Each reader returns a message string rather
 * than throwing when its asset is unassigned or its text is empty. Awake publishes the instance
 * through SP.
 */
using UnityEngine;
using System.IO;

public class DeviceManager : MonoBehaviour
{
	public TextAsset logTextAsset;
	public TextAsset versionTextAsset;
	public TextAsset bundleTextAsset;

	public static DeviceManager SP = null;
	private void Awake()
	{
		SP = this;
	}

	void Update ()
	{
		// 스페이스 키로 일시정지를 전환한다.
		if (Input.GetKeyDown(KeyCode.Space)) {
			// Only an exact timeScale of 1 counts as running, so any other value, such as a slowed
			// scale, resumes to 1 and shows the FPS display.
			if (Time.timeScale == 1) {
				Time.timeScale = 0;
				FPSDisplay.SP.gameObject.SetActive(false);
			}
			else {
				Time.timeScale = 1;
				FPSDisplay.SP.gameObject.SetActive(true);
			}
		}
	}

	// 마지막 커밋 이후의 로그 중 "##" 뒤의 내용만 모아서 리턴.
	public string GetCurrentLog()
	{
		if (logTextAsset == null) {
			return "Log data TextAsset is null";
		}

		TextReader reader = new StringReader(logTextAsset.text);
		string log = reader.ReadToEnd();

		if (string.IsNullOrEmpty(log)) {
			return "Log string is null";
		}

		string lastCommitNumber = GetLastCommitNumber();

		// Everything from the first occurrence of the commit number onward is dropped, along with
		// the one character just before it. If the number sits at index 0, nothing is left to
		// parse.
		if (!string.IsNullOrEmpty(lastCommitNumber) && log.Contains(lastCommitNumber)) {
			int commitIndex = log.IndexOf(lastCommitNumber);

			if (commitIndex != 0) {
				log = log.Substring(0, commitIndex - 1);
			}
			else {
				log = string.Empty;
			}
		}

		string result = string.Empty;

		// Lines containing "Merge" are skipped. Other lines keep only the text after their first
		// "##", and each kept entry is followed by a blank line.
		foreach (string line in log.Split(new char[] { '\n' })) {
			if (line.Contains("Merge")) {
				continue;
			}

			if (line.Contains("##")) {
				int markIndex = line.IndexOf("##");
				result = result + line.Substring(markIndex + 2) + "\n\n";
			}
		}

		return result;
	}

	public string GetVersionText()
	{
		if (versionTextAsset == null) {
			return "Version textAsset is null";
		}

		TextReader reader = new StringReader(versionTextAsset.text);
		string version = reader.ReadToEnd();

		if (string.IsNullOrEmpty(version)) {
			return "Vesion string is null";
		}

		int markIndex = version.IndexOf("##");
		return version.Substring(markIndex + 2);
	}

	private string GetLastCommitNumber()
	{
		if (versionTextAsset == null) {
			return string.Empty;
		}

		TextReader reader = new StringReader(versionTextAsset.text);
		string version = reader.ReadToEnd();

		if (string.IsNullOrEmpty(version)) {
			return string.Empty;
		}

		int markIndex = version.IndexOf("##");

		if (markIndex < 0) {
			return string.Empty;
		}

		return version.Substring(0, markIndex);
	}

	public string GetBundleVersion()
	{
		if (bundleTextAsset == null) {
			return "bundle textAsset is null";
		}

		TextReader reader = new StringReader(bundleTextAsset.text);
		string bundle = reader.ReadToEnd();

		if (string.IsNullOrEmpty(bundle)) {
			return "bundle string is null";
		}

		return bundle;
	}
}
