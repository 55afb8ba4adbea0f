/*
 * Stands in for the GUI by proxying IGuiProvider: Provider hands out a transparent proxy, and
 * every call on it lands in Invoke, which records the method name and arguments and answers from
 * Answers by method name, or else with a default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using IBardCoreStructure.HighLevelLogic.GUI;

namespace IBardClient.Tests.Helpers
{
    /// <summary>
    /// A GUI for tests that run without WPF: it records what the service asks of it and answers
    /// with what the test set, or the default.
    /// </summary>
    public class FakeGui : RealProxy
    {
        private readonly List<Tuple<string, object[]>> _calls = new List<Tuple<string, object[]>>();

        public FakeGui()
            : base(typeof(IGuiProvider))
        {
            Answers = new Dictionary<string, object>();
        }

        public Dictionary<string, object> Answers { get; private set; }

        public IGuiProvider Provider
        {
            get { return (IGuiProvider)GetTransparentProxy(); }
        }

        public IEnumerable<object[]> CallsOf(string method)
        {
            // The list is copied inside the lock, so a test can enumerate it while service threads
            // keep adding calls.
            lock (_calls) return _calls.Where(call => call.Item1 == method).Select(call => call.Item2).ToList();
        }

        public override IMessage Invoke(IMessage message)
        {
            var call = (IMethodCallMessage)message;
            lock (_calls) _calls.Add(Tuple.Create(call.MethodName, call.Args));
            Type returnType = ((System.Reflection.MethodInfo)call.MethodBase).ReturnType;
            object answer;
            if (!Answers.TryGetValue(call.MethodName, out answer))
            {
                // Value types other than void get their zero value, such as false for a bool
                // method; void and reference types get null.
                answer = returnType.IsValueType && returnType != typeof(void) ? Activator.CreateInstance(returnType) : null;
            }
            return new ReturnMessage(answer, null, 0, call.LogicalCallContext, call);
        }
    }
}
