namespace ELNONEX.FTUE {
    /// <summary>
    /// One step of the tutorial match: FtueGameFlowManager starts it with Init and ends it with
    /// Destroy when FTUE_NEXT_STEP moves on.
    /// </summary>
    public interface IFtueStep {

        void Init();

        void Destroy();
    }
}
