// Draws the match image through the fight mask (BHMatch final draw): the sprite's alpha is
// multiplied by the mask's alpha at the same place.

sampler SpriteSampler : register(s0);

texture MaskTexture;
sampler MaskSampler = sampler_state
{
    Texture = <MaskTexture>;
    MinFilter = Linear;
    MagFilter = Linear;
    MipFilter = Linear;
    AddressU = Clamp;
    AddressV = Clamp;
};

float4 PixelShaderFunction(float4 color : COLOR0, float2 texCoord : TEXCOORD0) : COLOR0
{
    float4 sprite = tex2D(SpriteSampler, texCoord);
    float mask = tex2D(MaskSampler, texCoord).a;

    return float4(sprite.rgb, sprite.a * mask) * color;
}

technique Technique1
{
    pass Pass1
    {
        PixelShader = compile ps_2_0 PixelShaderFunction();
    }
}
