using System;

namespace Elysium.Canvas
{
    /// <summary>
    /// A failed RPC of the master service; carries the result whose errors the message comes from.
    /// </summary>
    public class CanvasRpcException : Exception
    {
        public CanvasRpcResult CanvasRpcResult { get; private set; }

        public CanvasRpcException(CanvasRpcResult canvasRpcResult, string message) : base(message)
        {
            CanvasRpcResult = canvasRpcResult;
        }
    }
}
