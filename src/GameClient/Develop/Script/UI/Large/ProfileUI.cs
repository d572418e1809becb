/*
 * Drives the player profile screen. Start fills the labels from User.Instance and subscribes
 * ImagePicked to NativeToolkit.OnImagePicked; OnClose removes that subscription. Name and comment
 * edits are cleaned by OnChangeName and OnChangeComment, then sent as server actions through
 * ActionHelper coroutines that update the local user data on success. On touch devices, a
 * coroutine polls the system keyboard and submits when typing is done. A picked image is cropped
 * to a square, uploaded as PNG, and shown as a UITexture in place of the profile sprite. Several
 * handlers open another screen and then close this one.
 */
using UnityEngine;
using System.Collections;
using Melvator.Types;
using Melvator.Action;
using Melvator.Farm;
using Melvator.GameAction;
using Melvator.GameAction.User;
using Melvator.Response;
using Melvator.UI.Screen;
using Melvator.UI.small;
using Melvator.Util;
using Melvator.Data;
using Melvator.Iap;
using Melvator.Model;
using Melvator.Manager;
using System.Collections.Generic;
using Melvator.Sound;
using Melvator.UI.Dialog;
using System;
using CodeStage.AntiCheat.ObscuredTypes;

namespace Melvator.UI.Large
{
    public class ProfileUI : UIBase
    {
        /// <summary>
        /// Holds the profile UISprite; after an upload, a UITexture child is shown in the sprite's
        /// place.
        /// </summary>
        public GameObject ProfileObject;
        public UILabel labelLevel;
        public UILabel labelUid;
        public UIInput inputName;
        public UILabel labelNameLength;
        public UIInput inputComment;
        public UILabel labelCommentLength;
        public UILabel labelFollows;
        public UILabel labelFollowers;
        public UILabel labelMelvator;
        public UILabel labelDeco;
        public UILabel labelAchievement;

        /// <summary>
        /// Start null-checks this label and the login-count labels, so the prefab may omit them.
        /// </summary>
        public UILabel labelStickerCount;

        public UILabel labelTotalGameMoneys;
        public UILabel labelTotalCrops;
        public UILabel labelTotalQltons;
        public UILabel labelTotalFoods;
        public UILabel labelTotalHappySeconds;
        
        public UILabel labelWeeklyLoginCount;
        public UILabel labelMonthlyLoginCount;

        public GameObject BtnPicture;

        /// <summary>
        /// The sampling modes ResizeTexture supports; CenterCrop always uses Average.
        /// </summary>
        public enum ImageFilterMode : int {
            Nearest = 0,
            Biliner = 1,
            Average = 2,
        }

        /// <summary>
        /// Use this to close the screen so the image-picked handler is removed; the navigation
        /// handlers below call it after opening their target screen.
        /// </summary>
        public void OnClose()
        {
            NativeToolkit.OnImagePicked -= ImagePicked;
            UIManager.Instance.Close(this);
        }

        void Start()
        {
            // Paired with the removal in OnClose.
            NativeToolkit.OnImagePicked += ImagePicked;
            Profile.SetProfile(this, ProfileObject, User.Instance.Info.ProfileUrl);

            // name
            labelLevel.text = User.Instance.Info.Level.ToString();
            inputName.value = User.Instance.Info.Name;
            inputComment.value = User.Instance.Info.Comment;

            // stats
            int melvatorCount = User.Instance.GetMelvatorCount();
            labelFollows.text = User.Instance.FollowCount.ToString();
            labelFollowers.text = User.Instance.FollowerCount.ToString();

            labelMelvator.text = melvatorCount.ToString();
            labelDeco.text = User.Instance.GetDecoCount().ToString();
            labelAchievement.text = User.Instance.GetCompleteAchievementsCount().ToString();
            if (null != labelStickerCount)
            {
                labelStickerCount.text = User.Instance.Info.StickerCount.ToString();
            }

            // ranking
            int defaultGameMoney = 0;
            Data.UserInitData userInitData = null;
            if (ConstData.Instance.UserInit.TryGetValue("0", out userInitData) && userInitData != null)
            {
                defaultGameMoney = userInitData.GameMoney;
            }
            UserStatusModel status = User.Instance.Status;
            labelTotalGameMoneys.text = (status.TotalGameMoney - defaultGameMoney).ToString();
            labelTotalCrops.text = status.TotalCrops.ToString();
            // Shows the same melvator count as labelMelvator.
            labelTotalQltons.text = melvatorCount.ToString();
            labelTotalFoods.text = status.TotalFoods.ToString();
            labelTotalHappySeconds.text = status.TotalEarnedHappySecond.ToString();

            labelUid.text = L.Format("Label.Uid", User.Instance.UserId);
            if (null != labelWeeklyLoginCount)
            {
                LoginRewardType rewardType = User.Instance.LoginRewardType;
                // The weekly counter is visible only for NewUser and ReturnedUser; its text is set
                // either way.
                labelWeeklyLoginCount.gameObject.SetActive(rewardType == LoginRewardType.NewUser || rewardType == LoginRewardType.ReturnedUser);
                labelWeeklyLoginCount.text = User.Instance.LoginRewardDay.ToString();
            }

            if (null != labelMonthlyLoginCount)
            {
                labelMonthlyLoginCount.gameObject.SetActive(true);
                labelMonthlyLoginCount.text = User.Instance.LoginMonthlyRewardCount.ToString();
            }

            if (null != BtnPicture)
            {
                BtnPicture.SetActive(SystemOption.OpenUpdateProfilePictureFeature);
            }
        }

        public void OnSubmitName()
        {
            // Cleans the input first, so the submitted name has no newlines or emoji.
            OnChangeName();
            StartCoroutine(SubmitNameAsync());
        }

        public void OnSubmitComment()
        {
            OnChangeComment();
            StartCoroutine(SubmitCommentAsync());
        }

        IEnumerator SubmitNameAsync()
        {
            // An empty or unchanged name sends nothing and shows no indicator.
            if (string.IsNullOrEmpty(inputName.value) || inputName.value.Equals(User.Instance.Info.Name))
                yield break;

            UIManager.Instance.ShowIndicator();
            // Server errors are not shown generically here; the two callbacks below handle the
            // result.
            var helper = new ActionHelper<ResponseBase>(new UserNameSubmitAction(User.Instance.Context, inputName.value)
            {
                GameObject = gameObject
            }, showMessageWhenError: false);

            // The local name and the farm HUD name change only after the server accepts the new
            // name.
            yield return helper.StartCoroutine((response) =>
            {
                UIManager.Instance.HideIndicator();
                var alert = UIManager.Instance.Open<AlertUI>();
                if (alert != null)
                {
                    alert.Show(L.Get("Profile.Name.Changed"));
                }
                User.Instance.Info.Name = inputName.value;
                FarmUI.Instance.userState.RefreshName();
                return true;
            }, (response) =>
            {
                UIManager.Instance.HideIndicator();
                // handle specific result
                if (response.Result == ResultType.DuplicateName)
                {
                    var alert = UIManager.Instance.Open<AlertUI>();
                    if (alert != null)
                    {
                        alert.Show(L.Get("ResultType.DuplicateName.Text"));
                    }
                    return true;
                }
                return false;
            });
        }

        IEnumerator SubmitCommentAsync()
        {
            // Only an unchanged comment is skipped; unlike the name, an empty comment is still
            // sent.
            if (inputComment.value.Equals(User.Instance.Info.Comment))
                yield break;

            UIManager.Instance.ShowIndicator();
            var helper = new ActionHelper<ResponseBase>(new UserCommentSubmitAction(User.Instance.Context, inputComment.value)
            {
                GameObject = gameObject
            }, showMessageWhenError: false);
            
            yield return helper.StartCoroutine((response) =>
            {
                var alert = UIManager.Instance.Open<AlertUI>();
                if (alert != null)
                {
                    alert.Show(L.Get("Profile.Comment.Changed"));
                }
                User.Instance.Info.Comment = inputComment.value;
                return true;
            });
            // Runs after the action coroutine finishes, which hides the indicator for success and
            // failure alike.
            UIManager.Instance.HideIndicator();
        }

        /// <summary>
        /// Shared between the OnClick handlers and CheckKeyboardStatus, which clears both when it
        /// ends.
        /// </summary>
        TouchScreenKeyboard keyboard = null;
        UIInput targetInput = null;
        public void OnClickName() {
            targetInput = inputName;
            OpenTouchScreenKeyboard();
        }
        public void OnClickComment() {
            targetInput = inputComment;
            OpenTouchScreenKeyboard();
        }
        private void OpenTouchScreenKeyboard() {
            // Stops the previous keyboard poll so only one field is edited at a time. This also
            // stops any other coroutine running on this component, such as a pending submit or
            // upload.
            StopAllCoroutines();
            StartCoroutine(CheckKeyboardStatus());
        }
        private IEnumerator CheckKeyboardStatus() {
            keyboard = TouchScreenKeyboard.Open(targetInput.value, TouchScreenKeyboardType.Default);

            // Polls every 0.1 s. When typing is done, copies the text into the target field and
            // submits that field, which starts its own coroutine. Cancelling drops the text.
            while (keyboard != null) {
                if (keyboard.done) {
                    targetInput.value = keyboard.text;
                    if( targetInput == inputName ) {
                        OnSubmitName();
                    } else if( targetInput == inputComment ) {
                        OnSubmitComment();
                    }
                    break;
                }
                else if (keyboard.wasCanceled) {
                    break;
                }

                yield return new WaitForSeconds(0.1f);
            }
            
            keyboard = null;
            targetInput = null;
        }

        public void OnChangeName()
        {
            // Removes newlines, then emoji, then shows length against the limit; 5 characters with
            // a limit of 12 shows "5/12".
            inputName.value = inputName.value.Replace("\n", string.Empty);
            inputName.value = inputName.value.RemoveEmoji();
            labelNameLength.text = string.Format("{0}/{1}", inputName.value.Length, inputName.characterLimit);
        }

        public void OnChangeComment()
        {
            // Same cleanup as the name, applied to the comment field and its counter.
            inputComment.value = inputComment.value.Replace("\n", string.Empty);
            inputComment.value = inputComment.value.RemoveEmoji();
            labelCommentLength.text = string.Format("{0}/{1}", inputComment.value.Length, inputComment.characterLimit);
        }

        public void OnCashInfo()
        {
            UIManager.Instance.Open<OptionCashInfoUI>();
        }

        public void OnStickerInfo()
        {
            var stickerUI = UIManager.Instance.Open<StickerBookUI>();
            if (stickerUI != null)
            {
                // Opens the sticker book for the current user's own id, with false passed to Show.
                stickerUI.Show(User.Instance.UserId, false);
            }

            OnClose();
        }

        public void OnLoginMonthlyRewardInfo()
        {
            var loginMonthlyRewardUI = UIManager.Instance.Open<LoginMonthlyRewardUI>();
            if (null != loginMonthlyRewardUI)
            {
                loginMonthlyRewardUI.DisableEffect = true;
            }

            OnClose();
        }

        /// <summary>
        /// Normal users get a no-reward message and the profile stays open. NewUser and
        /// ReturnedUser open the reward screen without its effect and close the profile. Any other
        /// type does nothing.
        /// </summary>
        public void OnLoginWeeklyRewardInfo()
        {
            switch (User.Instance.LoginRewardType)
            {
                case LoginRewardType.Normal:
                    {
                        CommonUI.Show(L.Get("LoginReward.Title"), L.Get("LoginReward.NoReward"));
                        break;
                    }
                case LoginRewardType.NewUser:
                case LoginRewardType.ReturnedUser:
                    {
                        var loginReward = UIManager.Instance.Open<LoginRewardForNewReturnedUserUI>();
                        if (null != loginReward)
                        {
                            loginReward.DisableEffect = true;
                        }
                        OnClose();
                        break;
                    }
            }
        }

        public void OnPicture()
        {
            // The picked image arrives later through ImagePicked.
            NativeToolkit.PickImage();
        }

        public void ShowCommentIndicator()
        {
            // Quietly does nothing if the prefab, the new child or its PointFacilityIndicator
            // component is missing.
            var prefab = Assets.Load<GameObject>("UI/Prefab/UI/PointFacilityIndicator.prefab");
            if (prefab == null)
                return;

            var obj = NGUITools.AddChild(inputComment.transform.parent.gameObject, prefab);
            if (obj == null)
                return;
            var indicator = obj.GetComponent<PointFacilityIndicator>();
            if (indicator == null)
                return;
            indicator.Show(inputComment.transform, new Vector3(10, 40, 0), new Vector3(10, 60, 0));
        }

        void ImagePicked(Texture2D img, string path) {
            // Ignores a null image, a path equal to "Cancelled", or a profile object that is
            // inactive.
            if(img == null || path.Equals("Cancelled") || gameObject.activeSelf == false) return;
            UIManager.Instance.ShowIndicator();
            // The square size comes from setting ProfileImageCropSize, or 110 if that setting is
            // absent.
            img = CenterCrop(img, SettingData.GetSettingValueAsInteger("ProfileImageCropSize", 110));
            StartCoroutine(ProfileUploadCoroutine(img));
        }

        IEnumerator ProfileUploadCoroutine( Texture2D img ) {
            // The cropped texture is encoded as PNG and uploaded. ProfileUrl and
            // IsProfileCustomized change only after the server responds with success.
            byte[] bytes = img.EncodeToPNG();
            UserProfileUploadAction action = new UserProfileUploadAction(User.Instance.Context, bytes);
            ActionHelper<ResponseUserProfileUpload> helper = new ActionHelper<ResponseUserProfileUpload>(action, showMessageWhenError:false);
            
            yield return helper.StartCoroutine((response) => {
                User.Instance.Info.ProfileUrl = response.Url;
                User.Instance.Info.IsProfileCustomized = true;

                // Hides the sprite but copies its width, height, depth and pivot, so the texture
                // fills the same spot and draws one depth above it.
                UISprite sprite = ProfileObject.GetComponent<UISprite>(); //stuff to remember old sprite
                int oldWidth =  sprite.width;
                int oldHeight =  sprite.height;
                int oldDepth =  sprite.depth;
                UIWidget.Pivot oldPivot =  sprite.pivot;
                sprite.enabled =  false;

                UITexture texture = ProfileObject.GetComponentInChildren<UITexture>(); //we must get UITexture not Texture
                if ( texture==null )
                    texture = NGUITools.AddChild<UITexture>(ProfileObject);

                // Frees the texture left by an earlier upload before the new one replaces it.
                if( texture.mainTexture !=  null )
                {
                    DestroyImmediate( texture.mainTexture );
                }

                texture.mainTexture = img;
                texture.keepAspectRatio =  UITexture.AspectRatioSource.Free; 

                // MakePixelPerfect sizes the widget to the image, and the old sprite size then
                // overrides that.
                texture.MakePixelPerfect();
                texture.width  =  oldWidth;
                texture.height  =  oldHeight;
                texture.autoResizeBoxCollider = true;
                texture.depth = oldDepth+1;
                texture.pivot = oldPivot;
                
                texture.enabled = true; // show it again

                UIManager.Instance.HideIndicator();
                
                return true;
            }, (response) => {
                UIManager.Instance.HideIndicator();
                return false;
            });
        }

        Texture2D CenterCrop( Texture2D source, int targetSize ) {
            // The scale makes the shorter side equal targetSize. For a 400x300 image with target
            // 110, the scale is about 0.367 and the resize gives 147x110.
            float scale = (float)targetSize / Math.Min(source.width, source.height);

            Texture2D resized = ResizeTexture(source, ImageFilterMode.Average, scale);
            
            // Cuts a centered square along the longer axis; in the 147x110 case it reads 110x110
            // starting at x = (147-110)/2 = 18.
            Color[] pixels = ( source.width > source.height ? resized.GetPixels( ( resized.width - targetSize ) / 2 , 0 , targetSize , targetSize ) : resized.GetPixels( 0 , ( resized.height - targetSize ) / 2 , targetSize, targetSize ) );

            // RGB24 has no alpha channel, so the result is opaque.
            Texture2D result = new Texture2D(targetSize, targetSize, TextureFormat.RGB24, false);
            result.SetPixels( 0, 0, targetSize, targetSize, pixels );
            result.Apply();
            return result;
        }

        /// <summary>
        /// Reads mip level 0 and creates an ARGB32 texture with each side rounded from source size
        /// times scale. Each destination pixel maps back to the source point
        /// (x/newWidth)*sourceWidth, (y/newHeight)*sourceHeight, which the chosen mode then
        /// samples.
        /// </summary>
        private static Texture2D ResizeTexture( Texture2D pSource , ImageFilterMode pFilterMode, float pScale )
        {
            //*** Variables
            int i;

            //*** Get All the source pixels
            Color[] aSourceColor = pSource.GetPixels(0);
            Vector2 vSourceSize = new Vector2(pSource.width, pSource.height);

            //*** Calculate New Size
            float xWidth = Mathf.RoundToInt((float) pSource.width * pScale);
            float xHeight = Mathf.RoundToInt((float) pSource.height * pScale);

            //*** Make New
            Texture2D oNewTex = new Texture2D((int)xWidth, (int)xHeight, TextureFormat.ARGB32, false);
            
            //*** Make destination array
            int xLength = (int)xWidth * (int)xHeight;
            Color[] aColor = new Color[xLength];

            // Source pixels covered by one destination pixel; scaling 400 wide to 147 gives about
            // 2.72.
            Vector2 vPixelSize = new Vector2(vSourceSize.x / xWidth, vSourceSize.y / xHeight);

            //*** Loop through destination pixels and process
            Vector2 vCenter = new Vector2();
            for(i = 0; i < xLength; ++i)
            {
                //*** Figure out x&y
                float xX = (float)i % xWidth;
                float xY = Mathf.Floor((float)i / xWidth);
                    
                //*** Calculate Center
                vCenter.x = (xX / xWidth) * vSourceSize.x;
                vCenter.y = (xY / xHeight) * vSourceSize.y;

                //*** Do Based on mode
                //*** Nearest neighbour (testing)
                if(pFilterMode == ImageFilterMode.Nearest)
                {
                    //*** Nearest neighbour (testing)
                    vCenter.x = Mathf.Round(vCenter.x);
                    vCenter.y = Mathf.Round(vCenter.y);

                    //*** Calculate source index
                    int xSourceIndex = (int)((vCenter.y * vSourceSize.x) + vCenter.x);
                    
                    //*** Copy Pixel
                    aColor[i] = aSourceColor[xSourceIndex];
                }

                //*** Bilinear
                else if(pFilterMode == ImageFilterMode.Biliner)
                {
                    //*** Get Ratios
                    float xRatioX = vCenter.x - Mathf.Floor(vCenter.x);
                    float xRatioY = vCenter.y - Mathf.Floor(vCenter.y);

                    //*** Get Pixel index's
                    int xIndexTL = (int)((Mathf.Floor(vCenter.y) * vSourceSize.x) + Mathf.Floor(vCenter.x));
                    int xIndexTR = (int)((Mathf.Floor(vCenter.y) * vSourceSize.x) + Mathf.Ceil(vCenter.x));
                    int xIndexBL = (int)((Mathf.Ceil(vCenter.y) * vSourceSize.x) + Mathf.Floor(vCenter.x));
                    int xIndexBR = (int)((Mathf.Ceil(vCenter.y) * vSourceSize.x) + Mathf.Ceil(vCenter.x));

                    //*** Calculate Color
                    aColor[i] = Color.Lerp(
                        Color.Lerp(aSourceColor[xIndexTL], aSourceColor[xIndexTR], xRatioX),
                        Color.Lerp(aSourceColor[xIndexBL], aSourceColor[xIndexBR], xRatioX),
                        xRatioY
                        );
                }

                //*** Average
                else if(pFilterMode == ImageFilterMode.Average)
                {
                    //*** Calculate grid around point
                    int xXFrom = (int)Mathf.Max(Mathf.Floor(vCenter.x - (vPixelSize.x * 0.5f)), 0);
                    int xXTo = (int)Mathf.Min(Mathf.Ceil(vCenter.x + (vPixelSize.x * 0.5f)), vSourceSize.x);
                    int xYFrom = (int)Mathf.Max(Mathf.Floor(vCenter.y - (vPixelSize.y * 0.5f)), 0);
                    int xYTo = (int)Mathf.Min(Mathf.Ceil(vCenter.y + (vPixelSize.y * 0.5f)), vSourceSize.y);

                    //*** Loop and accumulate
                    Vector4 oPixel = new Vector4();
                    float xGridCount = 0.0f;
                    for(int iy = xYFrom; iy < xYTo; iy++)
                    {
                        for(int ix = xXFrom; ix < xXTo; ix++)
                        {
                            // Get Color
                            oPixel += (Vector4) aSourceColor[(int)(((float)iy * vSourceSize.x) + ix)];

                            //*** Increment Counter
                            xGridCount += 1.0f;
                        }
                    }
                    // The accumulated color is divided by the number of pixels in the box.
                    aColor[i] = (Color)  oPixel / (float) xGridCount;
                }
            }

            //*** Set Pixels
            oNewTex.SetPixels(aColor);

            //*** Done
            oNewTex.Apply();

            return oNewTex;
        }
    }
}
