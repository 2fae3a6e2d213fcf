/*
 * A singleton that holds references to the two localization assets.
 */
using UnityEngine;

public class LocalizationManager : Singleton<LocalizationManager> {
	public CommonLocalizationData commonLocalizationData;
	public LocalizationData localizationData;
}
