using UnityEngine;

namespace VJO {
  /// <summary>
  /// Base for nodes that pick one of several children through the "index" parameter; a negative
  /// value means switch instantly to its absolute value.
  /// </summary>
  public abstract class VJONodeSwitcher : VJONode {
    public static string ParamNameIndex = "index";
    public static string ParamNameIndexIdentifier = "index_id";
    
    private readonly VJONodeParamInt _paramIndex = new(ParamNameIndex);
    private readonly VJONodeParamString _paramIndexIdentifier = new(ParamNameIndexIdentifier);
    private int _prevValueIndex = int.MinValue;

    public VJONodeSwitcher(string identifier, int startIndex) : base(identifier) {
      // Stored negated so the start index is applied without a fade on the first Update.
      _paramIndex.Value = -startIndex;

      addParam(_paramIndex);
      addParam(_paramIndexIdentifier);
    }

    /// <summary>
    /// Lists the child nodes of the currently active target so the caller can show its choices.
    /// </summary>
    public override VJONodeInfo GetNodeInfo() {
      var nodeInfo = base.GetNodeInfo();
      var activeNode = GetActiveTargetNode;
      var count = activeNode._nestedNodes.Count;
      for (var i = 0; i < count; i++) {
        var info = activeNode._nestedNodes[i].GetNodeInfo();
        var element = new VJONodeInfo.NodeInfoElement();
        element.Name = info.Name;
        nodeInfo.Elements.Add(element);
      }

      return nodeInfo;
    }

    protected abstract int getSelectedIndex();
    protected abstract bool onSetSelectedIndex(int index, bool instant);
    protected abstract VJONode GetActiveTargetNode { get; }
    
    /// <summary>
    /// Mirrors the selected child's Identifier into "index_id", or "" when nothing is selected
    /// (-1 or out of range).
    /// </summary>
    private void updateIndexIdentifierParam() {
      var node = GetActiveTargetNode;
      var index = getSelectedIndex();
      if (index < 0 || index >= node._nestedNodes.Count) {
        _paramIndexIdentifier.Value = "";
        return;
      }
      
      _paramIndexIdentifier.Value = node._nestedNodes[index].Identifier;
    }

    public override void Update() {
      // Reacts only to a change of the stored integer, so requesting the same index twice in a row
      // does nothing.
      if (_prevValueIndex != _paramIndex.Value) {
        // Index 0 cannot be requested instantly, because -0 equals 0.
        var instant = _paramIndex.Value < 0;
        var index = instant ? -_paramIndex.Value : _paramIndex.Value;
        var accepted = onSetSelectedIndex(index, instant);

        // The request counts as handled, and listeners hear of it, only when the subclass accepted
        // it; a declined one (during a fade) is asked again each frame, so the newest applies when
        // the fade ends.
        if (accepted) {
          _prevValueIndex = _paramIndex.Value;
          updateIndexIdentifierParam();
          InvokeParamValueChanged(_paramIndex);
        }
      }
    }
  }
}
