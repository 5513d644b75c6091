/*
 * Test component showing that a lambda captures the loop-local item of its own iteration. Three
 * coroutines each wait a random half to one second, then log the value of the item they captured.
 */
using Cyvezo.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.UnitTest.Lambda
{
    class TestLambdaLocalVariables : MonoAbstract
    {
        private class TestClass
        {
            public int value;
        }

        private int _v1;

        protected override void onAwake()
        {
            base.onAwake();
        }

        protected override void onStart()
        {
            base.onStart();

            var list = new List<TestClass>();
            list.Add(new TestClass() { value = 0 });
            list.Add(new TestClass() { value = 1 });
            list.Add(new TestClass() { value = 2 });

            for(int i = 0; i < 3; i ++)
            {

                // item is declared inside the loop, so each closure gets its own variable. The
                // three logs show 0, 1 and 2, in whatever order the random delays finish.
                var item = list[i];
                StartCoroutine(WaitToDo(i.ToString(), () =>
                {
                    Log(item.value.ToString());
                }));
            }
        }

        IEnumerator WaitToDo(string name, Action a)
        {
            Log("协程'{0}'开始", name);
            yield return new WaitForSeconds(UnityEngine.Random.Range(0.5f, 1.0f));
            Log("协程'{0}'执行action", name);
            a();
        }
    }
}
