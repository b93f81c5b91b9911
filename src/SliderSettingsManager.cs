/*
 * Loads saved sound volume and mouse sensitivity into two sliders on Start, then saves each slider
 * to PlayerPrefs whenever it changes or is reset.
 */
using UnityEngine;
using UnityEngine.UI;

public class SliderSettingsManager : MonoBehaviour
{
    public Slider soundSlider;
    public Slider sensitivitySlider;

    private string soundKey = "SoundVolume";
    private string sensitivityKey = "MouseSensitivity";
    /// <summary>
    /// Sensitivity is saved unscaled and shown divided by this, so a saved 25 becomes slider value
    /// 0.25.
    /// </summary>
    private float maxSensitivity = 100f;

    private void Start()
    {
        // 저장된 설정값 불러오기
        float savedSoundVolume = PlayerPrefs.GetFloat(soundKey, 0.5f);
        float savedMouseSensitivity = PlayerPrefs.GetFloat(sensitivityKey, 25f);

        // 슬라이더에 값 적용
        soundSlider.value = savedSoundVolume;
        sensitivitySlider.value = savedMouseSensitivity / maxSensitivity;

        // 이벤트 리스너 추가
        soundSlider.onValueChanged.AddListener(delegate { OnSoundSliderChanged(); });
        // The listeners are attached after loading, so applying the saved values does not save
        // them again.
        sensitivitySlider.onValueChanged.AddListener(delegate { OnSensitivitySliderChanged(); });
    }

    public void OnSoundSliderChanged()
    {
        PlayerPrefs.SetFloat(soundKey, soundSlider.value);
        PlayerPrefs.Save();
    }

    public void OnSensitivitySliderChanged()
    {
        PlayerPrefs.SetFloat(sensitivityKey, sensitivitySlider.value * maxSensitivity);
        PlayerPrefs.Save();
    }

    public void ResetToDefault()
    {
        soundSlider.value = 0.5f;
        sensitivitySlider.value = 25f / maxSensitivity;

        // These are called directly so the defaults are saved even if the sliders already held
        // them.
        OnSoundSliderChanged();
        OnSensitivitySliderChanged();
    }
}
