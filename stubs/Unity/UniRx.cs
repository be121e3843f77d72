// Stand-in for UniRx: ObserveOnMainThread runs the rest of a chain in the player loop; the rest is System.Reactive.
using System;
using UnityEngine;

namespace UniRx
{
    public static class Observable
    {
        public static IObservable<T> ObserveOnMainThread<T>(this IObservable<T> source) =>
            System.Reactive.Linq.Observable.Create<T>(observer => source.Subscribe(
                value => Host.Post(() => observer.OnNext(value)),
                error => Host.Post(() => observer.OnError(error)),
                () => Host.Post(observer.OnCompleted)));

        public static IObservable<TResult> Select<T, TResult>(this IObservable<T> source, Func<T, TResult> selector) =>
            System.Reactive.Linq.Observable.Select(source, selector);
    }
}
