/*
 * Declares the tree-view model for Model libraries, generic over node and leaf types, covering
 * refresh, navigation, reference maps, metadata, removal and renaming.
 */
using System.Collections.Generic;
using Ath_CSharp.Models.Libs;

namespace RalvoNor.Model.Libs {
	/// <summary>
	/// Modelライブラリのツリービューのモデル
	/// </summary>
	internal interface ITree<Node, Leaf> {
		//ツリーを最新の状態に
		void Refresh();
		//初期化の処理（コンストラクタでさせるか、ここで設定できるようにするか）
		void Init(string libType);
		// LiteDB上のノードIDから、直下の葉リストを取得
		Leaf[] Leaves(Node node);
		// LiteDB上の最上位フォルダの直下ノードのリストを取得
		Node[] Nodes();
		// LiteDB上のノードIDから、直下のノードリストを取得
		Node[] Nodes(Node node);
		// LiteDB上のノードIDから、直下の別ライブラリへの参照リスト（dict）を取得
		IReadOnlyDictionary<Leaf, HashSet<Leaf>> GetXRefMap();
		// LiteDB上のノードIDから、間接継承元の他のライブラリの葉を取得
		IReadOnlyDictionary<Leaf, HashSet<Leaf>> GetRefMap();
		// 表示用のノード名を取得
		string NodeText(Node node);
		/// <summary>
		/// LiteDB上の葉IDから、メタデータ（ライブラリIDとユニークID、葉IDから参照される先のライブラリIDとユニークID)を取得
		/// </summary>
		LibMetaData GetLeafMetaData(Leaf leaf);
		/// <summary>
		/// LiteDB上のノードIDから、メタデータ（ライブラリIDとユニークID、葉IDから参照される先のライブラリIDとユニークID)を取得
		/// </summary>
		LibMetaData GetNodeMetaData(Node node);
		/// <summary>
		/// Leaves and nodes each have their own remove and rename members, keyed by the leaf or
		/// node value itself.
		/// </summary>
		void RemoveLeaf(Leaf sourceId);
		void RemoveNode(Node sourceId);
		/// <summary>
		/// Renaming returns a Leaf rather than void, so callers should keep the returned value in
		/// place of oldLeafId.
		/// </summary>
		Leaf RenameLeaf(Leaf oldLeafId, string newName);
		Node RenameNode(Node oldNodeId, string newName);

	}
}
