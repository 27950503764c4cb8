/*
 * Keeps per-frame input records, each with a serial number, button flags, vehicle parameters,
 * frame time and physics results computed on the client. InputHistory holds them in an unbounded
 * Queue and reaches entries by index through a linear walk. FixedInputHistory keeps them in a
 * preallocated ring buffer that drops the oldest record when full. Both have a DropBefore that
 * discards leading records whose serial number is below a given value and stops at the first one
 * that is not. It therefore expects records to be added in rising serial order.
 */
using System.Collections.Generic;
using UnityEngine;

public class InputHistory {
    public class Data {
        public int serialNum;
        /// <summary>
        /// Indexed by the Button constants below; ButtonNum is one past the last index, 9 for
        /// indices 0 to 8.
        /// </summary>
        public bool[] pressedButtons;
        public ELNONEX.VehicleInputParams vehicleParams;
        public float deltaTime;
        public Vector3 position; // Calc value(Client only|Server not uses)
        public Quaternion rotation; // Calc value(Client only|Server not uses)
        public Vector3 velocity; // Calc value(Client only|Server not uses)
        public Vector3 angularVelocity; // Calc value(Client only|Server not uses)
        public BallState ballState; // Calc value(Client only|Server not uses)
    }

    public class VehicleState {
        
    }

    public class BallState {
        public Vector3 velocity;
        public Vector3 position;
    }

    public const int ButtonLeft = 0;
    public const int ButtonRight = 1;
    public const int ButtonUp = 2;
    public const int ButtonDown = 3;
    public const int ButtonForward = 4;
    public const int ButtonBackward = 5;
    public const int ButtonBrake = 6;
    public const int ButtonJump = 7;
    public const int ButtonBoost = 8;
    public const int ButtonNum = 9;

    Queue<Data> datas;

    public InputHistory () {
        datas = new Queue<Data>();
    }

    public void Add (Data data) {
        datas.Enqueue(data);
    }

    public int GetCount () {
        return datas.Count;
    }

    public Data GetFirst () {
        if (0 < GetCount()) {
            return datas.Peek();
        } else {
            return null;
        }
    }

    public Data GetLast () {
        // On an empty queue GetCount() - 1 is -1, which GetData never matches, so null is
        // returned.
        return GetData(GetCount() - 1);
    }

    public Data Dequeue () {
        if (0 < GetCount()) {
            return datas.Dequeue();
        } else {
            return null;
        }
    }

    /// <summary>
    /// Removes from the front only. With serials 3, 5, 4 and serialNum 5, only 3 is dropped and 4
    /// stays behind 5.
    /// </summary>
    public void DropBefore(int serialNum) {
        Data data = null;
        while (true) {
            data = GetFirst();
            if (data == null) {
                break;
            }

            if (data.serialNum < serialNum) {
                Dequeue();
            } else {
                break;
            }
        }
    }

    public void Clear () {
        datas.Clear();
    }

    /// <summary>
    /// Queue has no indexer, so this walks from the oldest entry on every call. Null entries still
    /// advance i but are never returned.
    /// </summary>
    public Data GetData (int idx) {
        int i = -1;
        Data result = null;

        var enu = datas.GetEnumerator();
        while (enu.MoveNext()) {
            i++;
            result = enu.Current;
            if (result != null) {
                if (i == idx) {
                    return result;
                }
            }
        }

        return null;
    }
}



/// block implementation of queue.

/// <summary>
/// Fixed input history.
/// </summary>
public class FixedInputHistory {
    InputHistory.Data[] datas;
    int headIdx;
    int tailIdx;

    public FixedInputHistory (int size) {
        // Every slot starts with its own Data object. Enqueue later stores the caller's object in
        // the slot instead of copying into the existing one.
        datas = new InputHistory.Data[size];
        for (int i=0; i < size; i++) {
            datas[i] = new InputHistory.Data();
        }
    }

    public void Enqueue (InputHistory.Data data) {
        var nextIdx = CalcNextIdx(tailIdx);
        // One slot stays empty so that head == tail means empty. With size 4, at most 3 records
        // are held, and a fourth Enqueue first drops the oldest.
        if (nextIdx == headIdx) {
            // Full
            Dequeue();
        }
        datas[tailIdx] = data;
        tailIdx = CalcNextIdx(tailIdx);

        if (tailIdx == headIdx) {
            RiDebug.LogError(string.Format("@@@@@ tailIdx == headIdx !!! tailIdx={0}", tailIdx));
        }
    }

    public InputHistory.Data Dequeue () {
        if (IsNotEmpty()) {
            var result = datas[headIdx];
            headIdx = CalcNextIdx(headIdx);
            return result;
        }
        return null;
    }

    public InputHistory.Data Peek () {
        if (IsNotEmpty()) {
            var result = datas[headIdx];
            return result;
        }
        return null;
    }

    public InputHistory.Data Last () {
        var targetIdx = tailIdx - 1;
        if (targetIdx < 0) {
            targetIdx = datas.Length - 1;
        }
        return datas[targetIdx];
    }

    public int GetCount () {
        if (IsNotEmpty()) {
            int _tailIdx = tailIdx;
            if (tailIdx < headIdx) {
                _tailIdx = tailIdx + datas.Length;
            }
            // Example: size 4, head 2, tail 1 gives (1 + 4) - 2 = 3 records, in slots 2, 3 and 0.
            return _tailIdx - headIdx;
        } else {
            return 0;
        }
    }

    public InputHistory.Data GetData (int idx) {
        // idx counts from the oldest record and wraps with modulo. With size 4, head 3 and idx 2,
        // slot 1 is read.
        return datas[(headIdx + idx) % datas.Length];
    }

    public void DropBefore(int serialNum) {
        int numBlock = 0;
        // The loop can run Length + 1 times, while the buffer holds at most Length - 1 records, so
        // Peek returns null before the cap is reached.
        int numMaxBlock = datas.Length;
        InputHistory.Data data = null;
        while (numBlock <= numMaxBlock) {
            numBlock++;
            data = Peek();
            if (data != null) {
                if (data.serialNum < serialNum) {
                    Dequeue();
                } else {
                    break;
                }
            } else {
                // Peek returns null only when the buffer is empty, so this ends the loop once
                // every record has been dropped.
                break;
            }
        }
    }

    int CalcNextIdx (int curIdx) {
        curIdx++;
        return curIdx % datas.Length;
    }

    bool IsNotEmpty () {
        return headIdx != tailIdx;
    }

}
