/// <summary>
/// States of a network connection test: connecting, ready, or failed.
/// </summary>
public enum TestNetState
{
	Connecting,
	Ready,
	ConnectionFailed
}
