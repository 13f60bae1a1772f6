using UnityEngine;

namespace VJO {
  // ReSharper disable once InconsistentNaming
  public class VJONodeParamFloat : VJONodeParamBase<float> {
    public VJONodeParamFloat(string name, float value = 0) : base(name) {
      _value = value;
    }

    /// <summary>
    /// Parsed invariant, as the value's writers write it, whatever the machine's decimal separator.
    /// </summary>
    protected override void onValueFromString() {
      _value = float.Parse(_lastValueAsString, System.Globalization.CultureInfo.InvariantCulture);
    }

    public override void Apply(Material mat) {
      mat.SetFloat(Name, _value);
    }
  }
}
