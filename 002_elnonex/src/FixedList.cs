/// <summary>
/// Fixed-size ring buffer.
/// </summary>
public class FixedList<T> where T: new() {
    /// <summary>
    /// One slot is always left unused, so headIdx == tailIdx can mean empty and at most size - 1
    /// items fit.
    /// </summary>
    T[] datas;
    /// <summary>
    /// headIdx points at the oldest item and tailIdx at the next slot to write.
    /// </summary>
    int headIdx;
    int tailIdx;

    public FixedList (int size) {
        datas = new T[size];
    }

    public void Enqueue (T data) {
        var nextIdx = CalcNextIdx(tailIdx);
        // Writing here would make tail meet head, so the oldest item is dropped first; with size
        // 3, a third Enqueue evicts the first item.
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

    public T Dequeue () {
        if (IsNotEmpty()) {
            var result = datas[headIdx];
            headIdx = CalcNextIdx(headIdx);
            return result;
        }
        // On empty, the caller gets default(T), which cannot be told apart from a stored default
        // value.
        return default(T);
    }

    public T Peek () {
        if (IsNotEmpty()) {
            var result = datas[headIdx];
            return result;
        }
        return default(T);
    }

    public T Last () {
        var targetIdx = tailIdx - 1;
        if (targetIdx < 0) {
            targetIdx = datas.Length - 1;
        }
        return datas[targetIdx];
    }

    public int GetCount () {
        if (IsNotEmpty()) {
            int _tailIdx = tailIdx;
            // Example: size 5, head 3, tail 1 gives (1 + 5) - 3 = 3 items, in slots 3, 4 and 0.
            if (tailIdx < headIdx) {
                _tailIdx = tailIdx + datas.Length;
            }
            return _tailIdx - headIdx;
        } else {
            return 0;
        }
    }

    public T GetData (int idx) {
        return datas[(headIdx + idx) % datas.Length];
    }

    int CalcNextIdx (int curIdx) {
        curIdx++;
        return curIdx % datas.Length;
    }

    bool IsNotEmpty () {
        return headIdx != tailIdx;
    }

}
