/*
 * ExecuteCall resolves a signature for a token, converts one operand per parameter to its declared
 * type, and calls eUtqaqhB4490KwbQqsRaClivt9x3 on a new CallDeserializer. It then copies arguments
 * back into operands of type ca and passes the result to if9JIwZX9XYthG1Z4itpNTFfoF. An instance
 * call with p set may bind a MethodInfo on p instead. PushPointer does the same for one pointer
 * operand.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Ae.Remoting {
  internal sealed partial class CallDeserializer {
    private void ExecuteCall(Int32 token, System.Type[] typeArgs, System.Type[] methodArgs, bool isInstance) {
      C.a.sb5pdqknx3qn2y684q7nd8a3u6d2xz9dLexL0AnFutCW8EbWUHfsMF1(token, 0);
      sFIXM3XWr85(C);
      Int32 index;
      H operand;
      F signature = a6hLwTLTB0XVD2GqVbig(C);
      EsM6MoTcyEkJqlWcDQQEfzF6tsZKsX(signature);
      Int32 count = signature.b.Length;
      Int32 paramIndex, restoreIndex;
      object[] arguments = new object[count];
      H[] operands = new H[count];
      // With p set on an instance call, the method is looked up on p by name signature.c and
      // parameter types before any operand is read.
      if (p != null && isInstance) {
        // With signature.g false, slot 0 is left out: for count 3, parameterTypes holds slots 1
        // and 2.
        Int32 firstParam = (signature.g) ? 0 : 1;
        Type[] parameterTypes = new Type[count - firstParam];
        for (paramIndex = count - 1; paramIndex >= firstParam; paramIndex--) {
          parameterTypes[paramIndex - firstParam] = hcBY7IMY2DoVtfq0VtjxkYs(signature.b[paramIndex].a, true);
        }
        MethodInfo method = p.GetMethod(
                  signature.c, BindingFlags.Instance |
                        BindingFlags.Public | BindingFlags.NonPublic |
                        BindingFlags.InvokeMethod | BindingFlags.GetProperty |
                        BindingFlags.SetProperty, null, parameterTypes, null);
        // p is cleared before the check, so it serves one call, and a failed lookup falls through
        // to the operand loop.
        p = null;
        if (method != null) {
          zkxeml1RCcjU(method, true);
          return;
        }
      }

      // Operands arrive last parameter first: for count 3, slots 2, 1, then 0.
      for (index = count - 1; index >= 0; index--) {

        operand = bHj7PT06YDS();
        operands[index] = operand;
        ca reference;
        // A ca operand is swapped for Z5hnrgMAZRX7jj's result for conversion; operands keeps the
        // original for the copy-back.
        if ((reference = operand as ca) != null) {
          operand = Z5hnrgMAZRX7jj(reference);
        }

        if (operand.c != null) {
          operand = Z.mK0e2NzsDn8uXaCNejGHa(null, operand.c).hz5nznqpqdpvvznx7pp6hs2d5s4ehcl4LeoJhygSCIoylCP(operand);
        }

        H converted = Z.mK0e2NzsDn8uXaCNejGHa(null, hcBY7IMY2DoVtfq0VtjxkYs(signature.b[index].a, true))
                                       .hz5nznqpqdpvvznx7pp6hs2d5s4ehcl4LeoJhygSCIoylCP(operand);
        arguments[index] = converted.a;

        // Slot 0 is filled last, so a null target with signature.g false throws before any
        // invocation.
        if (index == 0 & isInstance && !signature.g && arguments[index] == null) {
          throw new NullReferenceException();
        }
      }

      CallDeserializer invoker = new CallDeserializer(E);
      Object[] context = new object[] { x.Assembly };
      object result;

      try {
        result = invoker.eUtqaqhB4490KwbQqsRaClivt9x3(r, token, arguments, typeArgs, methodArgs, context);
      }
      finally {
        // Because this runs in finally, the copy-back happens even when the call throws, giving
        // each ca operand its slot's current value.
        for (restoreIndex = 0; restoreIndex < operands.Length; restoreIndex++) {
          ca byRef;
          if ((byRef = operands[restoreIndex] as ca) != null) {
            object value = arguments[restoreIndex];
            g8i4mrXbnnqk4v9zAYVkgINllaNoDt(byRef, Z.mK0e2NzsDn8uXaCNejGHa(value, null));
          }
        }
      }

      // When the invoker's return type equals A, no result is passed on.
      Type returnType = invoker.hcBY7IMY2DoVtfq0VtjxkYs(invoker.qi.e, true);
      if (returnType != A) {
        if9JIwZX9XYthG1Z4itpNTFfoF(Z.mK0e2NzsDn8uXaCNejGHa(result, returnType));
      }
    }

    Int32 GetMarker() {
      return -1106673610;
    }
    

    /// <summary>
    /// Builds an IntPtr from field a of the wrapper type chosen by kind code b; kinds other than 7,
    /// 11, 24 and 17 throw.
    /// </summary>
    private void PushPointer(Boolean checkOverflow) {

      H operand = bHj7PT06YDS();
      Int32 kind = operand.b;
      IntPtr pointer;

      switch (kind) {
        case 7:
          if (checkOverflow) {
            pointer = new IntPtr(((Q)(object)operand).a);
          } else {
            pointer = new IntPtr(((Q)(object)operand).a);
          }
          break;
        case 11:
          if (checkOverflow) {
            pointer = new IntPtr(((R)(object)operand).a);
          } else {
            pointer = new IntPtr(((R)(object)operand).a);
          }
          break;
        case 24:
          if (checkOverflow) {
            pointer = new IntPtr(Convert.ToInt64(((L)(object)operand).a));
          } else {
            pointer = new IntPtr(Convert.ToInt64(((L)(object)operand).a));
          }
          break;
        case 17:
          if (checkOverflow) {
            pointer = new IntPtr(((M)(object)operand).a);
          } else {
            pointer = new IntPtr(((M)(object)operand).a);
          }
          break;
        default:
          throw new InvalidOperationException();
      }

      X pointerValue = new X();
      pointerValue.a = pointer;
      if9JIwZX9XYthG1Z4itpNTFfoF(pointerValue);
    }

    /// <summary>
    /// The one-argument constructor leaves the payload null.
    /// </summary>
    struct TaggedValue {
      private readonly uint handle;
      private readonly object payload;

      public TaggedValue(uint handle) {
        this.handle = handle;
        payload = null;
      }

      public TaggedValue(uint handle, object payload) {
        this.handle = handle;
        this.payload = payload;
      }

      public uint Handle {
        get { return handle; }
      }

      public object Payload {
        get { return payload; }
      }
    }

    sealed class TypeNameRecord {
      private string name;
      private Type referencedType;
      public TypeNameRecord() { }
      public string Name {
        get { return name; }
        set { name = value; }
      }
      public Type ReferencedType {
        get { return referencedType; }
        set { referencedType = value; }
      }
    }

    delegate object InvokeHandler(object target, object[] args);

    delegate void NodeVisitor(H node);

    sealed class PendingCall {
      public o Source;
      public NodeVisitor Visitor;
      public PendingCall(o source, NodeVisitor visitor) {
        this.Source = source;
        this.Visitor = visitor;
      }
    }

    /// <summary>
    /// Keys are equal only for the same MethodBase instance, compared by reference, and the same
    /// flag; the hash XORs both, and a null method throws when hashed.
    /// </summary>
    struct MethodKey : IEquatable<MethodKey> {
      readonly MethodBase method;
      readonly Boolean overridable;
      public MethodKey(MethodBase method, Boolean overridable) {
        this.method = method;
        this.overridable = overridable;
      }

      public MethodBase Method {
        get { return method; }
      }

      public Boolean Overridable {
        get { return overridable; }
      }

      public override Int32 GetHashCode() {
        return Method.GetHashCode() ^ Overridable.GetHashCode();
      }

      public override Boolean Equals(Object obj) {
        if (obj is MethodKey) {
          MethodKey other = (MethodKey)obj;
          return Equals(other);
        }
        return false;
      }

      public Boolean Equals(MethodKey other) {
        return (ReferenceEquals(this.Method, other.Method) && this.Overridable == other.Overridable);
      }
    }

    /// <summary>
    /// Ties on value fall back to keys in descending order: equal values with keys 2 and 5 put the
    /// key-5 pair first.
    /// </summary>
    sealed class KeyedComparer<T0> : IComparer<KeyValuePair<Int32, T0>> {
      Comparison<T0> comparison;
      public KeyedComparer(Comparison<T0> comparison) {
        this.comparison = comparison;
      }

      public Int32 Compare(KeyValuePair<Int32, T0> x, KeyValuePair<Int32, T0> y) {
        Int32 result = this.comparison(x.Value, y.Value);

        if (result == 0) {
          return y.Key.CompareTo(x.Key);
        }

        return result;
      }
    }

    struct ResultFlag {
      public Boolean Value;
    }
  }
}
