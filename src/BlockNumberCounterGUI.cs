/*
 * A row of digit blocks that shows a number, one decimal digit per child clip. Setting valueNumber
 * redraws at once, while setting targetNumber only records the goal. The class registers with
 * GUIManager and overrides Update, which, while isAnimation is on, steps each digit toward its
 * target one unit per finished block animation. Dispose unregisters it.
 */
using pumpkin.display;
using pumpkin.swf;
using pumpkin.text;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

public class BlockNumberCounterGUI : ElementGUI {
	public bool isAnimation;
	MovieClip[] _blockes;
	int[] _valueNumbers = null;
	int[] _targetNumbers = null;
	
	public BlockNumberCounterGUI(MovieClip mc, ContainerGUI container) : base(mc, container) {
		// Blocks are the children whose names match the "block?" pattern, sorted by name; index 0
		// in that order holds the most significant digit.
		_blockes = mc.GetChilds().Where(x => Regex.IsMatch(x.name, "block?")).OrderBy(x => x.name).Cast<MovieClip>().ToArray();
		_valueNumbers = new int[_blockes.Length];
		_targetNumbers = new int[_blockes.Length];
		
		GUIManager.Add(this);
	}
	
	#region Interfaces
	public int valueNumber {
		get { return _JoinNumber(_valueNumbers); }
		set {
			_valueNumbers = _SplitNumber(value);
			for (int i = 0; i < _blockes.Length; ++i) {
				_SetValueNumbersBlock(_blockes[i], _valueNumbers[i]);
			}
		}
	}
	public int targetNumber {
		get { return _JoinNumber(_targetNumbers); }
		set { _targetNumbers = _SplitNumber(value); }
	}
	public bool isAnimationPlaying {
		get {
			if (!isAnimation) return false;
			for (int i = 0; i < _blockes.Length; ++i) {
				if (_targetNumbers[i] != _valueNumbers[i]) {
					return true;
				}
			}
			return false;
		}
	}
	#endregion
	/////////////////////////////////////////////
	//
	// PRIVATE METHODS
	//
	/////////////////////////////////////////////
	#region Private methods
	int[] _SplitNumber(int number) {
		int[] nums = new int[_blockes.Length];
		// Fills from the right and stops when the number reaches zero or the blocks run out, so
		// with three blocks 47 gives [0,4,7], 1234 gives [2,3,4], and zero or a negative number
		// gives all zeros.
		for (int i = 0; i < _blockes.Length && number > 0; number /= 10, ++i) {
			nums[_blockes.Length - 1 - i] = (number % 10);
		}
		return nums;
	}
	int _JoinNumber(int[] numbers) {
		int number = 0;
		for (int i = 0; i < numbers.Length; ++i) {
			number += numbers[i] * Mathf.RoundToInt(Mathf.Pow(10, numbers.Length - 1 - i));
		}
		return number;
	}
	public override void Update() {
		if (isAnimation) {
			for (int i= 0; i < _blockes.Length; ++i) {
				_UpdateBlock(_blockes[i], _targetNumbers[i], ref _valueNumbers[i]);
			}
		}
	}
	void _UpdateBlock(MovieClip mcBlock, int targetNumber, ref int valueNumber) {
		if (valueNumber != targetNumber && !mcBlock.isPlaying) {

			// Moves one step each time the block is idle, so 4 toward 7 goes 5, 6, 7 over three
			// animations, and the last step stops on "center".
			valueNumber += Math.Sign(targetNumber - valueNumber);
			_GetLabel(mcBlock).text = valueNumber.ToString();
			
			if (targetNumber == valueNumber) {
				Reference.gui.PlayFromTo(mcBlock, "_START", "center");
			} else if (mcBlock.currentLabel == "center") {
				Reference.gui.PlayFromTo(mcBlock, "center", "_END");
			} else {
				Reference.gui.PlayFromTo(mcBlock, "_START", "_END");
			}
		}
	}
	void _SetValueNumbersBlock(MovieClip mcBlock, int valueNumber) {
		_GetLabel(mcBlock).text = valueNumber.ToString();
		mcBlock.gotoAndStop("center");
	}
	TextField _GetLabel(MovieClip mcBlock) {
		return mcBlock.getChildByName<MovieClip>("label").getChildByName<TextField>("label");
	}
	public TextField GetLabel(int index) {
		return _GetLabel(_blockes[index]);
	}
	public int GetLabelCount() {
		return _blockes.Length;	
	}
	#endregion
	
	#region Overrides
	public override void Dispose() {
		base.Dispose();
		GUIManager.Remove(this);
	}
	#endregion
}
