/*
 * Builds a tree of power paths: a root node wraps a ComponentObject and creates the PowerTree that
 * every node below it shares, and each child records the net, input pin and PassiveModel that
 * reach it. AddChild with a net, pin and model also registers the model with that shared tree.
 */
using PDNAnalyzer.Util;
using System.Collections.Generic;

namespace PDNAnalyzer.Data {
  internal class PowerTreeNode {
    private ComponentObject component;
    private PowerTree powerTree;
    private NetObject net;
    private PinObject pin;
    private PassiveModel model;
    protected List<PowerTreeNode> children;
    protected PowerTreeNode parent;
    private int layer;

    public PowerTreeNode Parent {
      get {
        return this.parent;
      }
    }

    public ComponentObject Component {
      get {
        return this.component;
      }
    }

    public NetObject Net {
      get {
        return this.net;
      }
    }

    public List<PowerTreeNode> Children {
      get {
        return this.children;
      }
    }

    public PowerTreeNode() {
      this.children = new List<PowerTreeNode>();
      this.layer = 0;
    }

    public PowerTreeNode(ComponentObject target) : this() {
      this.component = target;
      this.powerTree = new PowerTree(target);
    }


    /// <summary>
    /// Depth is tracked in layer: the root is 0 and each child is one more than its parent.
    /// </summary>
    internal PowerTreeNode(PowerTreeNode parent, NetObject net, PinObject inPin, PassiveModel model) : this() {
      this.model = model;
      this.parent = parent;
      this.net = net;
      this.pin = inPin;
      this.layer = parent.layer + 1;
      this.powerTree = parent.powerTree;
    }

    public void AddChild(PowerTreeNode node) {
      this.children.Add( node );
    }

    public void AddChild(NetObject net, PinObject pin, PassiveModel model) {
      PowerTreeNode node = new PowerTreeNode( this, net, pin, model );
      this.AddChild( node );

      this.powerTree.AddPassive( model );
    }

    public PowerTreeNode[] GetBranchNode() {
      List<PowerTreeNode> nodeList = new List<PowerTreeNode>();
      nodeList.Insert( 0, this );
      PowerTreeNode node = parent;
      // Stops before the layer-0 root, so for a node two levels down the result is its parent,
      // then itself.
      while ( node != null && node.layer > 0 ) {
        nodeList.Insert( 0, node );
        node = node.parent;
      }

      return nodeList.ToArray();
    }
  }
}
