/*
 * Provides a progress callback for background passes that shows nothing: every member is empty and
 * IsAborting always returns false, so work given this object is never asked to stop through it.
 * BGSyncThread hands one instance to its library and sync calls.
 */
using pridaLia.iTSync_Core.General;

namespace pridaLia.iTSyncBG
{
    public class BGWait : IWaitCallback
    {
        #region Constructors
        public BGWait()
        { 
        }
        #endregion

        #region IWaitCallback Members

        public void Begin(int minimum, int maximum)
        {
        }

        public void Begin()
        {
        }
        
        public void SetRange(int minimum, int maximum)
        {
        }
        
        public void SetText(string text)
        {
        }
        
        public void StepTo(int val)
        {
        }
        
        public void Increment(int val)
        {
        }
        
        public bool IsAborting
        {
            get
            {
                return false;
            }
        }
        
        public void End()
        {
        }
        
        #endregion
    }
}
