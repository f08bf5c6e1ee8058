/*
 * Lays out Character objects into lines of at most maxWidth and parents them under this layer.
 * AppendLeft styles the outline, then places characters one by one under line-start and line-end
 * rules or, for proportional fonts, word by word with justification, and only then parents and
 * records them. Each Line tracks its base point, x advance, height and count of characters past
 * the edge; new lines stack downward. Changing the base archives current lines so later text
 * starts fresh there.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using ScenarioEngine;

namespace ScenarioEngine
{
		public class TextLayer : Layer
		{
				public int maxWidth { get; protected set; }

				public int maxHeight { get; protected set; }

				public float baseX { get; private set; }

				public float baseY { get; private set; }

				/// <summary>
				/// Advance on the current line, or 0 before any line exists; NextLine uses it to
				/// tell whether the line has content.
				/// </summary>
				public float nextX {
						get {
								if (lines.Count == 0) {
										return 0;
								}
								return lines [currentLineNumber].nextX;
						}
				}

				public float nextY {
						get {
								if (lines.Count == 0) {
										return 0;
								}
								return lines [currentLineNumber].baseY;
						}
				}

				public bool IsDisableOutLine { get; set; }

				public bool isAutoLineBreak { get; set; }

				public List<Character> characters { get; private set; }

				/// <summary>
				/// Index into lines of the line being filled; AddLine always moves it to the newest
				/// line.
				/// </summary>
				private int currentLineNumber;
				
				private List<List<Line>> unControlledLines = new List<List<Line>> ();
				
				private List<Line> lines = new List<Line> ();
				
				public const string LINE_BREAK = "\n";
		
				public const string WORD_SEPARATOR = " ";
		
				public static string[] DEFAULT_WITHOUT_END_CHARA = new[] { WORD_SEPARATOR };

				protected
				virtual
				void
				Awake ()
				{	
						isAutoLineBreak = true;
						baseX = 0;
						baseY = 0;
						maxWidth = 0;
						maxHeight = 0;
						characters = new List<Character>();
				}

				public
				virtual
				void
				Initialize (int width, int height)
				{
						maxWidth = width;
						maxHeight = height;
				}

				public
				void
				SetBase (float x, float y)
				{
						SetBaseX (x);
						SetBaseY (y);
				}
		
				public
				void
				SetBaseX (float x)
				{
						baseX = x;
						// Lines already laid out are archived, so the next AddLine starts at the
						// new base instead of below the old text.
						this.PushToUnControlledLines ();
				}
		
				public
				void
				SetBaseY (float y)
				{
						baseY = y;
						this.PushToUnControlledLines ();
				}
				
				public
				void
				SetAbsoluteBase (float x, float y)
				{
						SetAbsoluteBaseX (x);
						SetAbsoluteBaseY (y);
				}
		
				public
				void
				SetAbsoluteBaseX (float x)
				{
						// Converts an absolute coordinate into one relative to this layer by
						// subtracting the layer's own x.
						SetBaseX (x - this.x);
				}
		
				public
				void
				SetAbsoluteBaseY (float y)
				{
						SetBaseY (y - this.y);
				}
				
				public
				void
				ResetBase ()
				{
						// Unlike SetBaseX and SetBaseY, this does not archive the current lines,
						// so existing lines keep stacking from where they are.
						baseX = 0;
						baseY = 0;
				}

				public
				void
				AppendLeft (List<Character> characters)
				{
						if ((characters == null) || (characters.Count == 0)) {
								return;
						}
			
						// Characters are positioned by the layout first and only then parented and
						// recorded in characters.
						TextLayer.ApplyTextOutline (characters);
						if (Singleton<ScenarioEngine>.instance.actor.IsProportionalFont()) {
								AppendLeftProportional (characters);
						} else {
						AppendLeftNormal (characters);
						}
			
			foreach (var character in characters) {
				AddChild(character);
				this.characters.Add(character);
			}
				}
				
				private
				void
				AppendLeftNormal (List<Character> characters)
				{						
						for (int index = 0; index < characters.Count; ++index) {
							var character = characters[index];
							
							character.depth = this.depth;
							
							if (lines.Count == 0) {
								this.AddLine ();
							}				
							
							var line = lines [currentLineNumber];
								
							// A line-break character opens a new line and is not placed on any
							// line, though it is still parented and recorded.
							if (character.chara.Equals (LINE_BREAK)) {
								this.AddLine ();
							} else if (line.IsOver(character) && IsNotPermittedAtStartCharacter(character)) {
									if (line.numOfHanging == 0) {
										line.AddLast(character);
									} else {
										var toNextLine = this.AddLine();
										while(true) {
											if (line.IsEmpty) {
												break;
											}
											var last = line.PopLast();
											toNextLine.AddFirst(last);
											if (IsNotPermittedAtStartOrEndCharacter(last)) {
											continue;
											}
											break;
										}
										line = toNextLine;	
										line.AddLast(character);
									}
							} else if (line.becomeFull(character) && IsNotPermittedAtEndCharacter(character)) {
									Character next = (index == characters.Count - 1) ? null : characters[index + 1];
									if (next != null && IsNotPermittedAtStartCharacter(next)) {
											line.AddLast(character);
									} else {
											var toNextLine = this.AddLine ();
											while (true) {
													if (line.IsEmpty) {
														break;
													}
													var last = line.Last ();
													if (IsNotPermittedAtEndCharacter (last)) {
														last = line.PopLast ();
														toNextLine.AddFirst (last);
														continue;
													}
													break;
											}
											line = toNextLine;
											line.AddLast(character);
									}
							} else {
									// Ordinary case: wrap when the character would cross width,
									// then append.
									if (line.IsOver(character)) {
											line = this.AddLine();	
									}
									line.AddLast(character);
							}
						}
				}
				
				private void AppendLeftProportional (List<Character> characters)
				{
						var words = new List<List<Character>> ();
						var word = new List<Character> ();
						// Splits into words, each ending with the space or line break that closed
						// it; any tail without one becomes the last word.
						foreach (var c in characters) {
								c.depth = this.depth;
								word.Add (c);
								if (c.chara.Equals (WORD_SEPARATOR) || c.chara.Equals (LINE_BREAK)) {
										words.Add (new List<Character> (word));
										word.Clear ();
								}
						}
						if (word.Count > 0) {
								words.Add (new List<Character> (word));
								word.Clear ();
						}

						
						// AppendLeft has already returned on empty input, so at least one word
						// exists here.
						word = words [0];
						words.RemoveAt (0);
						while (word != null) {
								bool linebreak = false;
								// The trailing line break and space are taken off so only the
								// word's own characters are measured; the space is appended after
								// placement and the break opens the next line.
								if (word [word.Count - 1].chara.Equals (LINE_BREAK)) {
										linebreak = true;
										word.RemoveAt (word.Count - 1);
								}
								Character separator = null;
								if (word.Count > 0 && word [word.Count - 1].chara.Equals (WORD_SEPARATOR)) {
										separator = word [word.Count - 1];
										word.RemoveAt (word.Count - 1);
								}

								if (lines.Count == 0) {
										this.AddLine ();
								}
								var line = lines [currentLineNumber];	
								
								// Measures the current line as if the word were appended; GetWidth
								// adds the word and pops it again. A gap of exactly 0 counts as
								// not fitting.
								var w = line.GetWidth (word, DEFAULT_WITHOUT_END_CHARA);
								var gap = this.maxWidth - w;
								if (gap <= 0 && word.Count > 0) {
										// With RaguGumi the word simply moves to a new line;
										// otherwise the word is pushed down or squeezed in.
										// Example: maxWidth 300, w 310 and 4 words give shrink
										// 2.5; line width 280 gives stretch 20/3; with a space
										// width of 8 neither test holds, so the word is squeezed.
										if (Setting.text.interdictionType == Setting.Text.InterdictionType.RaguGumi) {
												line = this.AddLine ();
												line.AddLast (word);
										} else {
												var width = line.GetWidth (DEFAULT_WITHOUT_END_CHARA);
												var lineWords = line.GetWords ();
												var n = (lineWords == null) ? 1 : lineWords.Count;
												var shrink = Mathf.Abs (gap) / n;
												// shrink is what each word would give up if the word
												// were squeezed in; stretch is what each space would
												// gain if the line were justified without it. A word
												// is pushed down when squeezing would pass half a
												// space width or cost more than stretching.
												var stretch = (maxWidth - width) / (n - 1 <= 0 ? 1 : n - 1);
												
												var separatorWidth = word [0].cellWidth * Character.GetGlyphInfo (WORD_SEPARATOR).width;
												if (separatorWidth * 0.5f <= shrink || stretch <= shrink) {
													line.AddAutoWordGap (DEFAULT_WITHOUT_END_CHARA);
													line = this.AddLine ();
													line.AddLast (word);
												} else {
														line.AddLast (word);
														line.AddAutoWordGap (DEFAULT_WITHOUT_END_CHARA);
														linebreak = true;
												}																			
										}
								} else {
										line.AddLast (word);
								}
								if (separator != null) {
										line.AddLast (separator);
								}
								
								// A new line opens only if more words follow or the input ended
								// with a line break, so a trailing break leaves an empty line
								// ready.
								if (linebreak && (words.Count > 0 || characters [characters.Count - 1].chara.Equals (LINE_BREAK))) {
										this.AddLine ();
								}
								
								word = null;
								if (words.Count > 0) {
										word = words [0];
										words.RemoveAt (0);
								}
						}
				}
		
				private float
				GetCharacterWidth (Character c)
				{
						Setting.Text.GlyphInfo glyph = Character.GetGlyphInfo (c.chara);
						return c.cellWidth * glyph.width;
				}
		
				private List<Character>
				GetWord (List<Character> characters, int start)
				{
						List<Character> word = new List<Character> ();
						if (characters.Count <= start) {
								return word;
						}
				
						for (int i = start; i < characters.Count; ++i) {
								Character character = characters [i];
								if (character.chara.Equals (WORD_SEPARATOR)) {
										break;
								}
								word.Add (character);
						}
				
						return word;
				}

				public
				void
				NextLine ()
				{
						// Breaks only when the current line has content; ForceNextLine always
						// opens a new line.
						if (this.nextX > 0) {
								this.ForceNextLine ();
						}
				}
		
				public
				void
				ForceNextLine ()
				{
						this.AddLine ();
				}
		
				public
				virtual
				void
				Clear ()
				{
						// Releases every character, then forgets all lines and resets the line
						// index, so the next AppendLeft starts at the base again.
						ReleaseAllCharacters ();
						characters.Clear ();
						unControlledLines.Clear ();
						lines.Clear ();
						currentLineNumber = 0;
				}

				public
				Rect
				CalculateRect (List<Character> characters)
				{
						// Measures by laying the characters out on a temporary copy under the root
						// layer; the characters are parented to the copy and released by its
						// Clear.
						TextLayer textLayer = GameObject.Instantiate (this);
						(LayerManager.GetRootLayer ()).AddChild (textLayer);			
						textLayer.Initialize (maxWidth, maxHeight);
						textLayer.Clear ();
						textLayer.AppendLeft (characters);

						float maxRight = 0f;
						float maxBottom = 0f;

						foreach (var character in textLayer.characters) {
								
								if (maxRight < (character.x + character.cellWidth)) {
										maxRight = (character.x + character.cellWidth);
								}
								
								// Lines stack downward, so the lowest bottom is the most negative
								// y minus cell height; the result's height is 0 or negative.
								if (maxBottom > (character.y - character.cellHeight)) {
										maxBottom = (character.y - character.cellHeight);
								}

						}
						
						textLayer.Clear ();
						TextLayer.Destroy (textLayer);
						
						return new Rect (0f, 0f, maxRight, maxBottom);
				}
		
				private
				void
				ReleaseAllCharacters ()
				{
						if(characters == null) {
								return ;
						}
						
						foreach (Character c in characters) {
								c.Release ();
						}
				}

				private
				Line
				AddLine ()
				{
						// First line sits at baseY; each later one sits below the last non-empty
						// line by that line's height, or by Setting.text.cellHeight when all are
						// empty. Example: previous baseY -40 with height 20 gives -60.
						float y = this.baseY;
						if (lines.Count > 0) {
								y = lines [lines.Count - 1].baseY;
								bool exists = false;
								for (int i = lines.Count - 1; i >= 0; --i) {
										var line = lines [i];
										if (line.IsEmpty) {
										continue;
										}
										y -= line.height;
										exists = true;
										break;
								}
								
								if (exists == false) {
										y -= Setting.text.cellHeight;
								}
						}
						
						var l = new Line (this.maxWidth, this.baseX, y);
						lines.Add (l);
						currentLineNumber = lines.Count - 1;
						
						return l;
				}
		
				private
				void
				PushToUnControlledLines ()
				{
						if (lines.Count == 0) {
								return;
						}
						unControlledLines.Add (lines);
						lines = new List<Line> ();
				}
				
				private static
				bool
				IsPermittedAtStartCharacter (Character c)
				{
						return !IsNotPermittedAtStartCharacter (c);
				}

				private static
				bool
				IsPermittedAtEndCharacter (Character c)
				{
						return !IsNotPermittedAtEndCharacter (c);
				}
				
				private static
				bool
				IsPermittedAtStartAndEndCharacter (Character c)
				{
						return IsNotPermittedAtStartOrEndCharacter (c);
				}
				
				private static
				bool
				IsNotPermittedAtStartCharacter (Character c)
				{
						return Setting.text.notPermittedAtStartCharacters.Contains (c.chara);
				}

				private static
				bool
				IsNotPermittedAtEndCharacter (Character c)
				{
						return Setting.text.notPermittedAtEndCharacters.Contains (c.chara);
				}

				private static
				bool
				IsNotPermittedAtStartOrEndCharacter (Character c)
				{
						return IsNotPermittedAtStartCharacter (c) || IsNotPermittedAtEndCharacter (c);
				}
				
				public static
				void
				ApplyTextOutline (List<Character> characters)
				{
						foreach (var character in characters) {
								// With the outline switched on each label gets Outline8 at offset
								// 1.5 in the configured color; otherwise its effect is cleared.
								if (StateController.istextOutline) {
										character.uiLabel.effectStyle = UILabel.Effect.Outline8;
										character.uiLabel.effectDistance = new Vector2 (1.5f, 1.5f);
										character.uiLabel.effectColor = StateController.textOutlineColor;
								} else {
										character.uiLabel.effectStyle = UILabel.Effect.None;
								}
						}
				}
		}

		/// <summary>
		/// One laid-out row: characters in order, base point, x advance used so far and tallest
		/// cell height, written into the characters as they move.
		/// </summary>
		class Line
		{
				public float baseX { get; private set; }

				public float baseY { get; private set; }

				public float nextX { get; private set; }

				public float height { get; private set; }

				/// <summary>
				/// Incremented whenever an added character already crosses width; PopFirst and
				/// PopLast decrement it while above zero.
				/// </summary>
				public int numOfHanging { get; private set; }

				public LinkedList<Character> characters { get; private set; }

				private int width;
		
				public
				Line (int width, float baseX, float baseY)
				{
						this.width = width;
						this.baseX = baseX;
						this.baseY = baseY;
						this.characters = new LinkedList<Character> ();
				}

				public
				void
				AddLast (Character c)
				{
						if (c == null) {
								return;
						}
			
						if (IsOver (c)) {
								numOfHanging++;
						}
			
						string l = null;
						if (characters.Count > 0) {
								l = characters.Last.Value.chara;
						}
			
						// The previous character's chara, or null at line start, is passed to the
						// proportional setup before the width is read.
						c.SetupProportionalFont (l);

						characters.AddLast (c);
			
						// kerningWidth offsets the drawn glyph, and reaches the running advance
						// through proportionalWidth.
						c.vec2 = new Vector2 (baseX + nextX + c.kerningWidth, baseY);
						c.initBaseX = baseX + nextX + c.kerningWidth;
						c.initBaseY = baseY;
						// Starting at nextX 0 with widths 10 and 12 puts the characters at baseX
						// and baseX + 10, plus kerning, and leaves nextX 22.
						nextX += c.proportionalWidth;
			
						UpdateHeight (c);			
				}

				public
				void
				AddLast (List<Character> word)
				{
						if ((word == null) || (word.Count == 0)) {
								return;
						}
		
						foreach (var c in word) {
								AddLast (c);
						}
				}				

				public
				void
				AddFirst (Character c)
				{
						if (c == null) {
								return;
						}
						
						if (IsOver (c)) {
								numOfHanging++;
						}
			
						c.SetupProportionalFont(null);
			
						var w = c.proportionalWidth;
			
						// Shifts existing characters right to make room.
						foreach (var cc in characters) {
								cc.x += w;
								cc.initBaseX = cc.x;
						}
			
						characters.AddFirst (c);
			
						c.vec2 = new Vector2 (baseX, baseY);
						c.initBaseX = baseX;
						c.initBaseY = baseY;

						nextX += w;
			
						UpdateHeight (c);
				}

				public
				Character
				PopFirst ()
				{
						if (IsEmpty) {
								return null;
						}
			
						var c = characters.First.Value;
						characters.RemoveFirst ();
						if (numOfHanging > 0) {
								numOfHanging--;
						}
			
						// Remaining characters slide left by the removed width to stay packed from
						// baseX.
						var w = c.proportionalWidth;
			
						foreach (var cc in characters) {
								cc.x -= w;
								cc.initBaseX = cc.x;
						}
						nextX -= w;
						
						UpdateHeight (null);
			
						return c;
				}

				public
				Character
				PopLast ()
				{
						if (IsEmpty) {
								return null;
						}
			
						var c = Last ();
						characters.RemoveLast ();
						if (numOfHanging > 0) {
								numOfHanging--;
						}
			
						nextX -= c.proportionalWidth;
			
						UpdateHeight (null);
			
						return c;
				}

				public
				bool
				IsOver (Character c)
				{
						if (c == null) {
								return false;
						}
						
						Setting.Text.GlyphInfo glyph = Character.GetGlyphInfo (c.chara);
						// Example: nextX 90 and width 100 with a glyph 15 wide gives 105 > 100, so
						// the character overflows.
						return nextX + c.cellWidth * glyph.width > width;
				}

				public bool IsFull {
						get {
								if (characters.Count == 0) {
									return false;
								}
								return this.IsOver(characters.Last.Value);
						}
				}
				
				public
				bool
				becomeFull(Character c)
				{
						if (c == null) {
								return false;
						}
						
						Setting.Text.GlyphInfo glyph = Character.GetGlyphInfo (c.chara);
						return (nextX + c.cellWidth * glyph.width <= width) && (width < nextX + c.cellWidth * glyph.width * 2f);

				}

				public
				Character
				Last ()
				{
						if (IsEmpty) {
								return null;
						}
						return characters.Last.Value;
				}
				
				public bool IsEmpty {
						get {
								return (characters.Count == 0);
						}
				}
				
				private
				void
				UpdateHeight (Character c)
				{
						if (c == null) {
			
								var maxHeight = 0f;
								foreach (var cc in characters) {
									if (maxHeight < cc.cellHeight) {
										maxHeight = cc.cellHeight;
									}
								}
								this.height = maxHeight;
								
						} else if (height <= c.cellHeight) {
								this.height = c.cellHeight;
						}
				}
		
				public float GetWidth (string[] withoutEndChara)
				{
						if (IsEmpty) {
								return 0f;
						}

						if (characters.Count == 1) {
								var character = characters.First.Value;
								var glyph = Character.GetGlyphInfo(character.chara);
								return character.cellWidth * glyph.width;
						}
						
						var list = characters.ToArray ();
						var start = list [0];
						var end = list [list.Length - 1];
						
						if (withoutEndChara != null && withoutEndChara.Length > 0) {
								var i = list.Length - 1;
								// Walks back past trailing separators; a line made only of
								// separators keeps its first.
								while (i > 0) {
										if (CheckChara (end.chara, withoutEndChara)) {
												i--;
												end = list [i];
								} else {
												break;
										}
								}
						}

						if (start == null || end == null) {
								return 0f;
						}
			
			// Span from the first character's x to the right edge of the last kept one, without
			// its kerning: start.x 0, end.x 50, proportionalWidth 10 and kerning 0 give 60.
			return end.x + end.proportionalWidth - end.kerningWidth - start.x;
				}
				
				private bool CheckChara (string target, string[] list)
				{
					if (list == null || list.Length == 0) {
						return false;
					}
					
					foreach (var k in list) {
						if (target.Equals(k)) {
							return true;
						}
					}

					return false;
				}
				
				public float GetWidth (List<Character> list, string[] withoutEndChara)
				{
						// Trial measurement: the word is appended, measured and popped, so the
						// line's content ends as it began.
						foreach (var c in list) {
								AddLast (c);
						}
			
						var w = GetWidth (withoutEndChara);
			
						for (int i = 0; i < list.Count; ++i) {
								PopLast ();
						}

						return w;
				}
		
				public void AddCharacterGap (float gap)
				{
						if (IsEmpty) {
								return;
						}
			
						var list = characters.ToArray ();
			
						// Character i moves right by gap times i, so the first stays put and each
						// neighbour spacing grows by gap.
						for (int i = 1; i < list.Length; ++i) {
								var character = list [i];
								character.x += gap * i;
								character.SetupKerning(gap);
						}
				}
		
				public void AddAutoCharacterGap (string[] withoutEndChara)
				{
						if (IsEmpty) {
								return;
						}
						
						if (characters.Count == 1) {
								return;
						}
			
						var list = characters.ToArray ();
			
						// i becomes the index of the last non-separator, never below 1, giving the
						// gap count: width 100, text width 90 and five characters give 10 / 4 =
						// 2.5.
						var i = characters.Count - 1;
						if (withoutEndChara != null && withoutEndChara.Length > 0) {
								for (; i >= 2; --i) {
										if (CheckChara (list [i].chara, withoutEndChara)) {
											continue;
										} 
										break;
								}
						}

						var w = (width - GetWidth (withoutEndChara)) / i;
			
						AddCharacterGap (w);
				}
		
				public List<Character []> GetWords ()
				{
						if (IsEmpty) {
								return null;
						}
						
						// Each space closes a word and stays at its end; leftovers after the last
						// space form the final word.
						var words = new List<Character[]> ();
						var list = new List<Character> ();
						foreach (var c in characters) {
								list.Add (c);
								if (c.chara.Equals (TextLayer.WORD_SEPARATOR)) {
										words.Add (list.ToArray ());
										list.Clear ();	
								}
						}			

						if (list.Count > 0) {
								words.Add (list.ToArray ());
						}
						
						list.Clear ();
			
						return words;
				}
		
				public void AddWordGap (float gap)
				{
						var words = GetWords ();
						if (words == null) {
								return;
						}
			
						for (int i = 0; i < words.Count; ++i) {
								foreach (var cc in words[i]) {
										cc.x += gap * i;
										cc.initBaseX = cc.x;
								}
								words [i] [words [i].Length - 1].SetupKerning (gap);
						}
				}
		
				public void AddAutoWordGap (string[] withoutEndChara)
				{
						if (IsEmpty) {
								return;
						}
						
						if (characters.Count == 1) {
							return;
						}
						
						var words = GetWords ();
						if (words == null || words.Count == 1) {
								return;
						}			
			
						// Width 300, measured 280 and three words give gap 10, shifting words by
						// 0, 10 and 20; a negative spare pulls words left.
						var spareWidth = width - GetWidth (withoutEndChara);
						var gap = spareWidth / (words.Count - 1);
			
						for (int i = 0; i < words.Count; ++i) {
								foreach (var cc in words[i]) {
										cc.x += gap * i;
										cc.initBaseX = cc.x;
								}
								words [i] [words [i].Length - 1].SetupKerning (gap);
						}
			
						// nextX grows by the whole spare so any later AddLast starts past the
						// justified text.
						this.nextX += spareWidth;
				}
		}
}
