/*
 * Per-call state: the callback, the raw payload bytes, and whether a response has arrived yet.
 */
using UnityEngine;
using Cyvezo.Common;

namespace SolroRel.Net.HttpRpc
{
	public class WebRPCContext
	{
		public WebRPCContentDelegate callback;
		public bool responseReceived=false;
		public byte[] payload;
	}
}
