/*
 * Runs one QR read at a time and reports either the text or a camera error on Unity's main thread.
 */
using System;
using UniRx;
using UnityEngine;

namespace org.ElvoMex.Tools.Internal
{
    public class QrScannerService
    {
        private IDisposable _scan;

        public void StartScan(Action<string> onResult, Action<ECameraError> onError)
        {
            StopScan();
            // QrCamera.Read runs right here on the caller's thread, because Observable.Return
            // takes its value eagerly; only the callbacks move to the main thread.
            _scan = System.Reactive.Linq.Observable.Return(QrCamera.Read())
                .ObserveOnMainThread()
                .Subscribe(text =>
                {
                    // A null read is reported as NoCamera.
                    if (text == null)
                    {
                        onError(ECameraError.NoCamera);
                    }
                    else
                    {
                        onResult(text);
                    }
                });
        }

        public void StopScan()
        {
            // Disposing stops a result that has not yet been delivered.
            _scan?.Dispose();
            _scan = null;
        }
    }
}
