/*
 * Drives one turntable disk in the recording studio: while recording mode is on it spins by itself
 * each frame, and touches stop the spin, turn it with the finger and trigger its sound. The left
 * disk plays a random scratch clip on a tap or on a drag reversal, while the right disk turns its
 * loop up for as long as it is pressed. Each press, release and drag goes out as RSInsOperateData
 * on recordUiOperateSignal, and matching data arriving on operateUiByRecordSignal is replayed on
 * the disk. It shares RecordingStudioData.curRsData, subscribing in OnRegister and unsubscribing
 * in OnUnRegister.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using TabTale;
using ZenmeNia;
using strange.extensions.signal.impl;

public class RecordingStudioDiskControl : GameView, IBeginDragHandler, IDragHandler, IPointerDownHandler, IPointerUpHandler
{
    RecordingStudioData rsData { get; set; }
    bool isDrag = false;
    /// <summary>
    /// enableRecording gates the automatic spin in Update and is cleared while the disk is pressed;
    /// isRecording keeps the mode so a release can restore the spin.
    /// </summary>
    bool enableRecording = false;
    bool isRecording = false;
    Camera uiCamera;

    public bool isLeftDisk;

    RSInsType diskType;
    string[] allAudioNames;

    Vector3 centerPos;
    /// <summary>
    /// Turn direction of the current gesture as the sign of a z component; 0 means it is not yet
    /// known since the last press.
    /// </summary>
    float rotateDir;
    /// <summary>
    /// Previous pointer position, so each OnDrag measures only the angle turned since the last
    /// event.
    /// </summary>
    Vector2 startPos;

    /// <summary>
    /// Speed, in degrees per second, that the idle spin settles back to.
    /// </summary>
    public float norlmalSpeed = 100f;
    /// <summary>
    /// Rate factor for the Lerp in Update that eases rotateSpeed back to norlmalSpeed.
    /// </summary>
    public float resumeSpeed = 2f;
    public float leftSpeed = -700f;
    public float rightSpeed = 500f;
    float rotateSpeed = 50f;

    protected override void OnRegister()
    {
		base.OnRegister();
        // Used right away below, so curRsData must already be set when this view registers.
        rsData = RecordingStudioData.curRsData;

        diskType = isLeftDisk ? RSInsType.leftDisk : RSInsType.rightDisk;
        allAudioNames = isLeftDisk ? new string[] { "Sounds/recording_scratch_01", "Sounds/recording_scratch_02", "Sounds/recording_scratch_03", "Sounds/recording_scratch_04", "Sounds/recording_scratch_05" } :
            new string[] { "Sounds/recording_scratch_01", "Sounds/recording_scratch_02", "Sounds/recording_scratch_03", "Sounds/recording_scratch_04", "Sounds/recording_scratch_05" };

        rsData.operateUiByRecordSignal.AddListener(OperateUiByRecord);
        rsData.enableRecordingSignal.AddListener(EnableRecording);
    }

    protected override void OnUnRegister()
    {
        rsData.operateUiByRecordSignal.RemoveListener(OperateUiByRecord);
        rsData.enableRecordingSignal.RemoveListener(EnableRecording);
		base.OnUnRegister ();
    }

    protected override void Start()
    {
        base.Start();

        uiCamera = GetComponentInParent<Camera>();
        // The disk center is converted to screen space once, with z dropped so OnDrag can subtract
        // it from 2D pointer positions.
        centerPos = uiCamera.WorldToScreenPoint(transform.position);
        centerPos.z = 0;
    }

    void EnableRecording(bool pEnable)
    {
        // Both flags follow the mode, and the speed jumps straight to norlmalSpeed instead of
        // easing in.
        enableRecording = pEnable;
        isRecording = pEnable;
        rotateSpeed = norlmalSpeed;
    }

    void Update()
    {
        if (!enableRecording)
        {
            return;
        }

        // Eases the speed back after a press set it to 0: with resumeSpeed 2 at 60 frames per
        // second, each frame closes about 3% of the gap to norlmalSpeed.
        rotateSpeed = Mathf.Lerp(rotateSpeed, norlmalSpeed, Time.deltaTime * resumeSpeed);
        // Scaled by deltaTime so the spin rate is in degrees per second at any frame rate.
        transform.Rotate(Vector3.back * Time.deltaTime * rotateSpeed, Space.Self);
    }

    //TouchControl
    public void OnPointerDown(PointerEventData eventData)
    {
        // Stops the idle spin and clears the drag state so the next gesture starts fresh, with
        // rotateDir unknown.
        enableRecording = false;
        isDrag = false;
        rotateSpeed = 0;
        rotateDir = 0;

		// The right disk logs a click and turns its loop up while held; OnPointerUp turns it back
		// down.
		if (diskType == RSInsType.rightDisk) {
			FlurryEvent ();
			rsData.EnableLoopMusic(RSInsType.rightDisk,true);
		}
        
        RSInsOperateData operateData = new RSInsOperateData();
        operateData.operationType = diskType;
        operateData.pressDown = true;
        rsData.recordUiOperateSignal.Dispatch(operateData);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // Restores the spin only if recording mode is on.
        enableRecording = isRecording;
        
        RSInsOperateData operateData = new RSInsOperateData();
        operateData.operationType = diskType;
        operateData.pressUp = true;

        // A tap without a drag on the left disk plays one random scratch; integer Random.Range
        // excludes the upper bound, so the index runs 0 to 4. The name goes into the data so a
        // replay plays the same clip.
        if (!isDrag && diskType == RSInsType.leftDisk)
        {
            string audioName = allAudioNames[Random.Range(0, allAudioNames.Length)];
            rsData.PlayDiskAudio(diskType, audioName);

            operateData.animParaName = audioName;
        }

		if (diskType == RSInsType.rightDisk) {
			rsData.EnableLoopMusic(RSInsType.rightDisk,false);
		}
        rsData.recordUiOperateSignal.Dispatch(operateData);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        startPos = eventData.position;
        isDrag = true;
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Both pointer positions are taken relative to the disk center, so the angle between them
        // is the turn around that center.
        Vector3 curPos = new Vector3(eventData.position.x, eventData.position.y, 0) - centerPos;
        Vector3 lastPos = new Vector3(startPos.x, startPos.y, 0) - centerPos;

        // For vectors in the screen plane the cross product lies along z, so axis.z is +1 for a
        // counterclockwise move, -1 for a clockwise one and 0 when the vectors are parallel or the
        // pointer has not moved.
        Vector3 axis = Vector3.Cross(lastPos.normalized, curPos.normalized).normalized;

        // Vector3.Angle is unsigned and in degrees; the sign comes from rotateDir.
        float rotatedZ = Vector3.Angle(lastPos, curPos);

        startPos = eventData.position;

        // Seeding with the opposite sign makes the first drag event after a press count as a
        // change: axis.z 1 gives rotateDir -1 and a product of -1, so the left disk scratches at
        // the start of each drag. If axis.z is 0, rotateDir stays 0 and the next event tries
        // again.
        if (rotateDir == 0)
        {
            rotateDir = axis.z * -1;
        }

        bool isChange = rotateDir * axis.z < 0 ? true : false;

        RSInsOperateData operateData = new RSInsOperateData();
        operateData.operationType = diskType;
        operateData.dragged = true;

        // After the first event a change happens only when the finger reverses direction, and that
        // is when the left disk plays a scratch.
        if (isChange)
        {
            rotateDir = axis.z;

            if (diskType == RSInsType.leftDisk)
            {
				FlurryEvent ();
                string audioName = allAudioNames[Random.Range(0, allAudioNames.Length)];
                rsData.PlayDiskAudio(diskType, audioName);

                operateData.animParaName = audioName;
            }
        }

        transform.Rotate(Vector3.forward * rotateDir * rotatedZ);

        // The signed angle is sent so a replay can turn the disk by the same amount.
        operateData.rotateAngle = rotateDir * rotatedZ;
        rsData.recordUiOperateSignal.Dispatch(operateData);
    }

    /// <summary>
    /// Replays data from operateUiByRecordSignal on the disk it names, without dispatching
    /// recordUiOperateSignal or logging an event.
    /// </summary>
    void OperateUiByRecord(RSInsOperateData pData)
    {
        if (pData.operationType != diskType)
        {
            return;
        }

        if (pData.pressDown)
        {
            rotateSpeed = 0;
            enableRecording = false;
			if (diskType == RSInsType.rightDisk) {
				rsData.EnableLoopMusic(RSInsType.rightDisk, true);
			}
        }
        else if (pData.pressUp)
        {
            // Unlike a live release, this turns the spin on whatever the recording mode is.
            enableRecording = true;
            if (diskType == RSInsType.leftDisk)
            {
                if (!string.IsNullOrEmpty(pData.animParaName))
                {
                    rsData.PlayDiskAudio(diskType, pData.animParaName);
                }
            }
			else {
				rsData.EnableLoopMusic(RSInsType.rightDisk,false);
			}
        }
        else if (pData.dragged)
        {
            if (diskType == RSInsType.leftDisk)
            {
                if (!string.IsNullOrEmpty(pData.animParaName))
                {
                    rsData.PlayDiskAudio(diskType, pData.animParaName);
                }
            }

            transform.Rotate(Vector3.forward * pData.rotateAngle);
        }
    }
	/// <summary>
	/// Sends one Recording_Studio_Clicks event with a fixed Clicks parameter through
	/// CocoFlurry.LogEvent; it is called on each right-disk press and on each left-disk direction
	/// change in OnDrag.
	/// </summary>
	private void FlurryEvent()
	{
		Dictionary<string,object> pParam = new Dictionary<string, object>();
		pParam.Add("Clicks","Vynil records");
		CocoFlurry.LogEvent("Recording_Studio_Clicks",pParam);
	}
}
