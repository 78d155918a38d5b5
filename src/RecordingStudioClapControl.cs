using System.Collections.Generic;
using UnityEngine;
using ZenmeNia;

/// <summary>
/// Applause button. Live presses and clicks go out on recordUiOperateSignal, and recorded ones come
/// back through OperateUiByRecord.
/// </summary>
public class RecordingStudioClapControl : ZenmeNia.CocoUINormalButton
{
    /// <summary>
    /// Initializes a new instance of the <see cref="RecordingStudioClapControl"/> class.
    /// </summary>
    public RecordingStudioClapControl()
    {
    }

    /// <summary>
    /// Gets or sets the sound manager.
    /// </summary>
    /// <value>The sound manager.</value>
    [Inject]
    public TabTale.SoundManager soundManager { get; set; }

    /// <summary>
    /// Gets or sets the signal.
    /// </summary>
    /// <value>The signal.</value>
    [Inject]
    public ZenmeNia.CocoUIButtonClickSignal clickSignal { get; set; }

    /// <summary>
    /// Gets or sets the rs data.
    /// </summary>
    /// <value>The rs data.</value>
    RecordingStudioData rsData { get; set; }

    /// <summary>
    /// Raises the register event.
    /// </summary>
    protected override void OnRegister()
    {
        base.OnRegister();

        // RecordingStudioData.curRsData must already be set before this button registers.
        rsData = RecordingStudioData.curRsData;
        rsData.operateUiByRecordSignal.AddListener(OperateUiByRecord);
    }

    /// <summary>
    /// Raises the un register event.
    /// </summary>
    protected override void OnUnRegister()
    {
        // Removed on unregister so that replayed operations do not reach a destroyed button.
        rsData.operateUiByRecordSignal.RemoveListener(OperateUiByRecord);
        base.OnUnRegister();
    }

    /// <summary>
    /// Raises the button press event.
    /// </summary>
    /// <param name="press">If set to <c>true</c> press.</param>
    protected override void OnButtonPress(bool press)
    {
        transform.localScale = press ? Vector3.one * 1.1f : Vector3.one;
        RSInsOperateData _data = new RSInsOperateData();
        _data.operationType = RSInsType.clap;
        _data.pressDown = press;
        // pressUp is always the inverse of pressDown, so each press record has exactly one of them
        // set.
        _data.pressUp = !press;
        rsData.recordUiOperateSignal.Dispatch(_data);
    }

    /// <summary>
    /// Raises the click event.
    /// </summary>
    protected override void OnClick()
    {
        string[] _clapAudioStr = { "button_click_cheering_01", "button_click_cheering_02" };
        // The integer Random.Range excludes its upper bound, so the index is 0 or 1.
        string _chooseAudioStr = _clapAudioStr[Random.Range(0, _clapAudioStr.Length)];
        RSInsOperateData _data = new RSInsOperateData();
        _data.operationType = RSInsType.clap;
        _data.clicked = true;
        // The chosen clip is stored in animParaName so that replay plays the same cheer.
        _data.animParaName = _chooseAudioStr;
        rsData.recordUiOperateSignal.Dispatch(_data);

        Dictionary<string, object> _flurryData = new Dictionary<string, object>();
        _flurryData.Add("Clicks", "Applause");
        CocoFlurry.LogEvent("Recording_Studio_Clicks", _flurryData);

        rsData.EnableClapAudio(_chooseAudioStr);
        base.OnClick();
    }

    /// <summary>
    /// Operates the UI by record.
    /// </summary>
    /// <param name="pData">P data.</param>
    void OperateUiByRecord(RSInsOperateData pData)
    {
        if (pData.operationType != RSInsType.clap)
            return;
        // Press records never set clicked, and click records set neither press flag, so each
        // record reaches only one branch.
        if (pData.pressDown)
        {
            transform.localScale = Vector3.one * 1.1f;
        }
        else if (pData.pressUp)
        {
            transform.localScale = Vector3.one;
        }
        else if (pData.clicked)
        {
            rsData.EnableClapAudio (pData.animParaName);
        }
    }
}
