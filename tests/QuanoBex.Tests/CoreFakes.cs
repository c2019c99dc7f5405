/*
 * Builds test doubles. Fake<T> uses DispatchProxy to implement any interface at run time, looking
 * up each call by member name in a table of answers. Fakes supplies an app model over a
 * dictionary-backed settings fake and an MD5 hex helper that tests use to compute expected
 * signatures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Zenvaria.Interfaces.Models.AppModel;
using Zenvaria.Interfaces.PlatformRepositories;

namespace QuanoBex.Tests
{
    /// <summary>
    /// A fake of any interface: members named in the answers run them (with the call's arguments),
    /// the others return defaults (completed tasks).
    /// </summary>
    public class Fake<T> : DispatchProxy
    {
        /// <summary>
        /// Keyed by method name only: overloads share one answer, and property getters appear as
        /// get_Name. A duplicate name passed to Of makes ToDictionary throw.
        /// </summary>
        private Dictionary<string, Func<object[], object>> _answers;

        public static T Of(params (string Member, Func<object[], object> Answer)[] answers)
        {
            var proxy = DispatchProxy.Create<T, Fake<T>>();
            (proxy as Fake<T>)._answers = answers.ToDictionary(a => a.Member, a => a.Answer);
            return proxy;
        }

        protected override object Invoke(MethodInfo method, object[] args)
        {
            if (_answers.TryGetValue(method.Name, out var answer))
                return answer(args);
            var type = method.ReturnType;
            if (type == typeof(Task))
                return Task.CompletedTask;
            // For Task<TResult>, calls Task.FromResult<TResult> by reflection with the type's
            // default; for example, Task<bool> becomes a completed task holding false.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>))
                return typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(type.GetGenericArguments()[0]).Invoke(null, new[] { Default(type.GetGenericArguments()[0]) });
            return Default(type);
        }

        /// <summary>
        /// Value types get a zeroed instance, while reference types and void get null.
        /// </summary>
        private static object Default(Type type) => type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
    }

    public static class Fakes
    {
        /// <summary>
        /// The app model over an in-memory settings store.
        /// </summary>
        public static AppModel NewAppModel()
        {
            var values = new Dictionary<string, object>();
            // GetValueOrDefault returns the stored value, or the default the caller passed as the
            // second argument.
            var settings = Fake<ISettingRepository>.Of(
                ("GetValueOrDefault", a => values.TryGetValue((string)a[0], out var v) ? v : a[1]),
                ("AddOrUpdateValue", a => { values[(string)a[0]] = a[1]; return true; }),
                ("Remove", a => values.Remove((string)a[0])));
            return new AppModel(settings, Fake<IAnalyticRepository>.Of());
        }

        public static string Md5(string text) =>
            string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
    }
}
