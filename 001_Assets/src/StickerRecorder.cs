/*
 * Records, stores and reloads one microphone clip per trackable name. StartRecord and StopRecord
 * drive the shared AudioRecorder, with LengthSec set from Length (30 by default). SaveRecord
 * writes a clip's raw float samples to a file in the record directory and keeps an entry holding
 * the file name, trackable name, sample count and channel count in a StickerRecorderDB.
 * GetRecordClip reads that file back into a new AudioClip at the recorder's frequency. Saving
 * again for a name already stored overwrites that entry's file.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;
using System.Xml.Serialization;

public class StickerRecorder : Cyvezo.Common.Singleton<StickerRecorder>
{
    StickerRecorderDB _db;
    public int Length { get; set; }
    protected override void OnInit()
    {
        base.OnInit();

        // Recording length handed to AudioRecorder.LengthSec on each StartRecord.
        Length = 30;
        _db = new StickerRecorderDB("db.bytes", Assets.Scripts.Defines.StickerVars.MicRecordDir);
        _db.Load((success, error) => { });
    }

    public bool HasRecord(string trackableName)
    {
        // Matches on trackable name; Find returns the first matching entry or null.
        var ret = _db.Records.Find((record) => { return record.TrackableName == trackableName; });
        return ret != null;
    }

    public StickerRecorderModel GetData(string trackableName)
    {
        if (!HasRecord(trackableName)) return null;
        return _db.Records.Find((item) => { return item.TrackableName == trackableName; });
    }

    public delegate void RecordCallback(AudioClip clip, short error);
    public void StartRecord(RecordCallback callback)
    {
        // Length is applied on every start, so a change to Length affects the next recording.
        Cyvezo.Common.Singleton<Assets.Scripts.Sys.AudioRecorder>.Instance.LengthSec = Length;
        Cyvezo.Common.Singleton<Assets.Scripts.Sys.AudioRecorder>.Instance.StartRecord((clip, error) =>
        {
            // The caller's callback is optional and is skipped when null.
            if (callback != null) callback(clip, error);
        });
    }

    public void StopRecord()
    {
        Cyvezo.Common.Singleton<Assets.Scripts.Sys.AudioRecorder>.Instance.StopRecord();
    }

    public bool SaveRecord(AudioClip clip, string trackableName)
    {
        //写入float数组并转换为byte数组
        float[] floatArray = new float[clip.samples * clip.channels];
        bool ret = clip.GetData(floatArray, 0);
        if (!ret)
        {
            Cyvezo.Common.CyvezoDebug.LogError("can't get clip data");
            return false;
        }

        // Four bytes per float, so 88200 floats become 352800 bytes, copied as raw memory in the
        // machine's byte order.
        byte[] byteArray = new byte[floatArray.Length * 4];
        System.Buffer.BlockCopy(floatArray, 0, byteArray, 0, byteArray.Length);

        try
        {
            var data = GetData(trackableName);
            // isNew decides whether the entry is added; an existing entry is updated in place and
            // its file reused.
            bool isNew = data == null;
            if (data == null)
            {
                data = new StickerRecorderModel();
                // A new GUID names the file for a first recording under this trackable name.
                data.FileName = System.Guid.NewGuid().ToString();
                data.TrackableName = trackableName;
            }

            data.Samples = clip.samples;
            data.Channels = clip.channels;

            // Creates the record directory if needed; the file path is that directory joined to
            // the file name by plain concatenation.
            Directory.CreateDirectory(Assets.Scripts.Defines.StickerVars.MicRecordDir);
            // FileMode.Create truncates any earlier file for this entry.
            using (var fs = new FileStream(Assets.Scripts.Defines.StickerVars.MicRecordDir + data.FileName, FileMode.Create, FileAccess.ReadWrite))
            {
                fs.Write(byteArray, 0, byteArray.Length);
            }

            // The entry is added only after the file is written, so a failed write adds no new
            // entry.
            if (isNew) _db.Records.Add(data);
            _db.Save();
        }
        catch (System.IO.IOException e)
        {
            Cyvezo.Common.CyvezoDebug.LogError("save audio file failed! {0}", e.ToString());
            return false;
        }
        catch (System.Exception e)
        {
            Cyvezo.Common.CyvezoDebug.LogError("save audio file failed! {0}", e.ToString());
            return false;
        }
        return true;
    }

    public void DelRecord(string trackableName)
    {
        var data = GetData(trackableName);
        if (data != null)
        {
            // Removes the entry and saves the list; a name with no entry does nothing.
            _db.Records.Remove(data);
            _db.Save();
        }
    }

    public AudioClip GetRecordClip(string trackableName)
    {
        var data = GetData(trackableName);
        if (data == null) return null;
        
        try
        {
            using (var fs = new FileStream(Assets.Scripts.Defines.StickerVars.MicRecordDir + data.FileName, FileMode.Open, FileAccess.Read))
            {
                byte[] byteArray = new byte[fs.Length];
                fs.Read(byteArray, 0, byteArray.Length);

                // The stored entry holds no sample rate, so the clip uses the recorder's current
                // nFreq.
                AudioClip clip = AudioClip.Create("test", data.Samples, data.Channels, Cyvezo.Common.Singleton<Assets.Scripts.Sys.AudioRecorder>.Instance.nFreq, false);
                // Example: a 352800-byte file gives back 88200 floats.
                float[] floatArray = new float[byteArray.Length / 4];
                System.Buffer.BlockCopy(byteArray, 0, floatArray, 0, byteArray.Length);
                bool ret = clip.SetData(floatArray, 0);
                if (!ret)
                {
                    Cyvezo.Common.CyvezoDebug.LogError("set clip data failed!");
                    return null;
                }

                return clip;
            }
        }
        catch (Exception e)
        {
            // Any exception, such as a missing file, is logged and ends in the null return below.
            Cyvezo.Common.CyvezoDebug.LogError("save audio file failed! {0}", e.ToString());
        }

        return null;
    }
}
