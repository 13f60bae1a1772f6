namespace VJO {
  // ReSharper disable once InconsistentNaming
  public abstract class VJONodeParamBase<T> : VJONodeParam {
    /// <summary>
    /// _lastValueAsString caches the last text received so repeated identical text is ignored.
    /// </summary>
    protected T _value;
    protected string _lastValueAsString;

    /// <summary>
    /// The name doubles as the shader property name used by Apply.
    /// </summary>
    protected VJONodeParamBase(string name) {
      Name = name;
    }

    public T Value {
      get => _value;
      // Setting Value directly forgets the last text, so the same text sent again applies again.
      set {
        _value = value;
        _lastValueAsString = null;
      }
    }

    /// <summary>
    /// Returns true only when the text differs from the last text received; parse failures in
    /// subclasses throw after the cached text has already been replaced.
    /// </summary>
    public override bool SetValueAsString(string value) {
      if (_lastValueAsString != value) {
        _lastValueAsString = value;
        onValueFromString();
        return true;
      } else {
        return false;
      }
    }

    public override string GetValueAsString() {
      return _value.ToString();
    }
  }
}
