/*
 * Lists three outcomes of starting a trial: error, already started and started.
 */
namespace UPSClient_PCL {
	public enum StartTrialStatus {
		Error,
		TrialAlreadyStarted,
		TrialStarted
	}
}
