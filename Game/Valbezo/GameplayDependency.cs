/*
 * Turns a text rule such as "key", "key>5" or "key<=2.5" into a save key, a value type and a
 * comparison. It then tests that rule against the player's stored value, or against a hypothetical
 * save that falls back to the stored value. The constructor fixes the operation and type once.
 * Both check methods read a value of that type and pass it to EvaluateExpression. A text that
 * fails to parse only logs an error, and the fields keep their default values.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Valbezo.Game;
using UnityEngine;

namespace Valbezo
{
	public class GameplayDependency : Valbezo.Dependency
	{
		private Valbezo.GameplayDependency.EOperation _eOperation;
		private Valbezo.GameplayDependency.EValueType _eValueType;
		private int _intCompareValue;
		private float _floatCompareValue;
		private string _saveKey;

		/// <summary>
		/// The key must start with a letter, followed by letters, digits or underscores. It may be
		/// followed by an operator and a signed integer, with optional fractional digits. For
		/// example, "coins&gt;=10" gives key coins, operation &gt;= and value 10 with no
		/// decimalPart, while "speed&lt;1.5" fills decimalPart. Exponents and a bare trailing dot
		/// do not match.
		/// </summary>
		static private System.Text.RegularExpressions.Regex _simpleTestExpression = new Regex(@"^(?<key>[A-Za-z][A-Za-z0-9_]*)((?<operation><|>|<=|>=|==)(?<value>(\+|-)?[0-9]+(?<decimalPart>\.[0-9]+)?))?$");

		/// <summary>
		/// The constructor builds a value by adding an offset to a base: INT_GREATER is 1 and
		/// FLOAT_GREATER is 6. Inside each group the order must stay greater, greater-or-equal,
		/// less, less-or-equal, equal.
		/// </summary>
		public enum EOperation
		{
			E_OPERATION_BOOL,
			E_OPERATION_INT_GREATER,
			E_OPERATION_INT_GREATER_OR_EQUAL,
			E_OPERATION_INT_LESS,
			E_OPERATION_INT_LESS_OR_EQUAL,
			E_OPERATION_INT_EQUAL,
			E_OPERATION_FLOAT_GREATER,
			E_OPERATION_FLOAT_GREATER_OR_EQUAL,
			E_OPERATION_FLOAT_LESS,
			E_OPERATION_FLOAT_LESS_OR_EQUAL,
			E_OPERATION_FLOAT_EQUAL,
		}

		public enum EValueType
		{
			E_VALUE_TYPE_BOOL,
			E_VALUE_TYPE_INT,
			E_VALUE_TYPE_FLOAT,
		}

        public string SaveKey
        {
            get
            {
                // Adding the empty string gives "" rather than null when the parse failed and no
                // key was stored.
                return (string.Empty + _saveKey);
            }
        }

        public Valbezo.GameplayDependency.EValueType ValueType
        {
            get
            {
                return _eValueType;
            }
        }

        public Valbezo.GameplayDependency.EOperation Operation
        {
            get
            {
                return _eOperation;
            }
        }

        public int IntCompareValue
        {
            get
            {
                return _intCompareValue;
            }
        }

        public float FloatCompareValue
        {
            get
            {
                return _floatCompareValue;
            }
        }

		public GameplayDependency(string unParsedDependency)
		{
			Match match = _simpleTestExpression.Match(unParsedDependency);
			if (match.Success && match.Groups["key"].Success)
			{
				_saveKey = match.Groups["key"].Value;
				// The regex captures the operator and the value together or not at all, so
				// checking both covers one case.
				if (match.Groups["value"].Success && match.Groups["operation"].Success)
				{
					int firstOperation;
					// A fractional part alone decides the type, so "3" compares as an int and
					// "3.0" as a float.
					if (match.Groups["decimalPart"].Success)
					{
						// InvariantCulture makes "." the decimal separator whatever the device
						// locale.
						_floatCompareValue = float.Parse(match.Groups["value"].Value, CultureInfo.InvariantCulture);
						_eValueType = EValueType.E_VALUE_TYPE_FLOAT;
						firstOperation = (int)EOperation.E_OPERATION_FLOAT_GREATER;
					}
					else
					{
						// A digit string outside the int range makes int.Parse throw
						// OverflowException, and the exception leaves the constructor.
						_intCompareValue = int.Parse(match.Groups["value"].Value);
						_eValueType = EValueType.E_VALUE_TYPE_INT;
						firstOperation = (int)EOperation.E_OPERATION_INT_GREATER;
					}
					string value = match.Groups["operation"].Value;
					int operatorOffset;
					switch (value)
					{
					case ">":
						operatorOffset = 0;
						break;
					case ">=":
						operatorOffset = 1;
						break;
					case "<":
						operatorOffset = 2;
						break;
					case "<=":
						operatorOffset = 3;
						break;
					case "==":
						operatorOffset = 4;
						break;
					default:
						Valbezo.ValbezoDebug.LogError("[Shop] Invalid dependency expression ( unknown operator \"" + value + "\" )!");
						operatorOffset = 0;
						break;
					}
					// For example, "lives<=3" gives 1 + 3 = 4, which is
					// E_OPERATION_INT_LESS_OR_EQUAL, and "ratio==0.5" gives 6 + 4 = 10, which is
					// E_OPERATION_FLOAT_EQUAL.
					_eOperation = (EOperation)(firstOperation + operatorOffset);
				}
				else
				{
					// A key with no operator is read as a stored bool and is used as the result
					// directly.
					_eOperation = EOperation.E_OPERATION_BOOL;
					_eValueType = EValueType.E_VALUE_TYPE_BOOL;
				}
			}
			else
			{
				// On this path _saveKey stays null, and both enums keep their zero values,
				// E_OPERATION_BOOL and E_VALUE_TYPE_BOOL.
				Valbezo.ValbezoDebug.LogError("[Shop] Invalid dependency expression ( Matching failed or no key )!");
			}
		}

		/// <summary>
		/// Uses the same pattern as the constructor, so the factory can reject a text before
		/// building the object.
		/// </summary>
		static public bool IsExpressionValid(string unParsedDependency)
		{
			return _simpleTestExpression.IsMatch(unParsedDependency);
		}

		/// <summary>
		/// Only the argument that matches _eOperation is read; the other two are zero placeholders.
		/// </summary>
		private bool EvaluateExpression(float floatKey, bool boolKey, int intKey)
		{
			switch (_eOperation)
			{
			case EOperation.E_OPERATION_BOOL:
				return boolKey;
			case EOperation.E_OPERATION_FLOAT_EQUAL:
				return floatKey == _floatCompareValue;
			case EOperation.E_OPERATION_FLOAT_GREATER:
				return floatKey > _floatCompareValue;
			case EOperation.E_OPERATION_FLOAT_GREATER_OR_EQUAL:
				return floatKey >= _floatCompareValue;
			case EOperation.E_OPERATION_FLOAT_LESS:
				return floatKey < _floatCompareValue;
			case EOperation.E_OPERATION_FLOAT_LESS_OR_EQUAL:
				return floatKey <= _floatCompareValue;
			case EOperation.E_OPERATION_INT_EQUAL:
				return intKey == _intCompareValue;
			case EOperation.E_OPERATION_INT_GREATER:
				return intKey > _intCompareValue;
			case EOperation.E_OPERATION_INT_GREATER_OR_EQUAL:
				return intKey >= _intCompareValue;
			case EOperation.E_OPERATION_INT_LESS:
				return intKey < _intCompareValue;
			case EOperation.E_OPERATION_INT_LESS_OR_EQUAL:
				return intKey <= _intCompareValue;
			default:
				return false;
			}
		}

		/// <summary>
		/// A key with no stored value of the expected type makes the rule fail, even for a
		/// less-than test that a zero would pass.
		/// </summary>
		public override bool IsDependencySatisfied()
		{
			float value = 0f;
			bool value2 = false;
			int value3 = 0;
			switch (_eValueType)
			{
			case EValueType.E_VALUE_TYPE_BOOL:
				if (!UserSettings.Instance.GetStoredValue(EEnvDict.Player, _saveKey, out value2))
				{
					return false;
				}
				break;
			case EValueType.E_VALUE_TYPE_INT:
				if (!UserSettings.Instance.GetStoredValue(EEnvDict.Player, _saveKey, out value3))
				{
					return false;
				}
				break;
			case EValueType.E_VALUE_TYPE_FLOAT:
				if (!UserSettings.Instance.GetStoredValue(EEnvDict.Player, _saveKey, out value))
				{
					return false;
				}
				break;
			}
			return this.EvaluateExpression(value, value2, value3);
		}

		/// <summary>
		/// The hypothetical save is checked first. If it has no entry of the right type, the real
		/// stored value is used; if neither has one, the rule fails.
		/// </summary>
		public override bool IsDependencyVirtuallySatisfied(Valbezo.VirtualShopSave virtualSave)
		{
			float value = 0f;
			bool value2 = false;
			int value3 = 0;
			switch (_eValueType)
			{
			case EValueType.E_VALUE_TYPE_BOOL:
				if (!virtualSave.GetEntry(EEnvDict.Player, _saveKey, out value2) && !UserSettings.Instance.GetStoredValue(EEnvDict.Player, _saveKey, out value2))
				{
					return false;
				}
				break;
			case EValueType.E_VALUE_TYPE_INT:
				if (!virtualSave.GetEntry(EEnvDict.Player, _saveKey, out value3) && !UserSettings.Instance.GetStoredValue(EEnvDict.Player, _saveKey, out value3))
				{
					return false;
				}
				break;
			case EValueType.E_VALUE_TYPE_FLOAT:
				if (!virtualSave.GetEntry(EEnvDict.Player, _saveKey, out value) && !UserSettings.Instance.GetStoredValue(EEnvDict.Player, _saveKey, out value))
				{
					return false;
				}
				break;
			}
			return this.EvaluateExpression(value, value2, value3);
		}

		/// <summary>
		/// Parse problems are already logged in the constructor, so this check always passes.
		/// </summary>
		public override bool CheckIntegrity()
		{
			return true;
		}

		public override bool IsGameplayDependency
		{
			get
			{
				return true;
			}
		}
	}
}
